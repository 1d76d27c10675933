/*
 * Models one hero. It ties a hero class to its database entry, holds its stats, item slots and
 * battle tallies, and moves them to and from encrypted streams. A hero is built either fresh from
 * a class and an index, or from an end-of-year stream. A full restore then calls
 * LoadFromSavedDataPart1 and LoadFromSavedDataPart2, which read back what the matching Write
 * methods wrote, in the same order. Shapeshifters take their own path throughout: random attribute
 * spreads, swappable skill classes, and nicknames and texts borrowed from noun forms and other
 * classes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Extensions;

using eHeroesClasses = HeroDatabase.eHeroesClasses;
using eHeroTexts = HeroDatabase.eHeroTexts;
using eItemActiveClasses = ItemActiveDatabase.eItemActiveClasses;
using eDungeons = DungeonRegistry.eDungeons;
using MonsterId = MonsterDatabase.MonsterId;

public class Hero
{
    private HeroData _data;

	public eHeroesClasses _class;
	/// <summary>
	/// Index that picks the default nickname: a Notes entry, or a noun form for shapeshifters.
	/// GetNickname clamps it and stores the clamped value back.
	/// </summary>
	private int _atomNumber;

	public HeroAttributeEntry[] _attributeEntries;

	public string[] _templates;

	/// <summary>
	/// Saved per-hero stat values. They are separate from the base values that GetAttribute derives
	/// from the data or from the shapeshifter spread.
	/// </summary>
	public int _LIF;
    public int _FAI;
	public int _DEX;
	public int _STR;
	public int _INT;

	public int level;
	public int currentExp;
	public int currentHP;
	public int availableAttributePoints;
	public int _skillsUsed;

	/// <summary>
	/// One bag of unused line indices per text kind, filled and drained by GetRandomTextFromArray.
	/// </summary>
	private List<int>[] opponentsFromTexts;

    /// <summary>
    /// Five attribute values, set only for shapeshifters. Other classes leave it null and never
    /// read it.
    /// </summary>
    private List<int> _distributesForShapeshifter;
    /// <summary>
    /// Skill classes for the two shapeshifter skill slots. They start as the two placeholder skills
    /// and GetRandomActiveFromShapeshifter replaces them.
    /// </summary>
    public List<eItemActiveClasses> _activesForShapeshifter;

    public int _knockouts;
	public int _knockoutBattle;
	public int _damageDealt;
	public int _damageTaken;
	public int _healingDone;
	public int _kills;
	public int _healingReceived;
    public eDungeons _knockoutDungeon;
    public MonsterId _knockedOutBy;
    public eStatusEffects _statusEffect;
	public int _skillShapeshifter1Opponent;
	public int _skillShapeshifter2Opponent;
	public int _skillShapeshifter3Opponent;
	public int _skillShapeshifter1;
	public int _skillShapeshifter2;

    private string _nickName = "I love you Robin!";

	/// <summary>
	/// The save loops use these array lengths, so changing a slot count changes the saved layout.
	/// </summary>
	public ActiveItem[] _activeItems = new ActiveItem[2];

	public PassiveItem[] _passiveItems = new PassiveItem[3];

	public WeakActiveItem[] _skillItems = new WeakActiveItem[2];

	public Hero(
        eHeroesClasses _class, 
        int _atomNumber)
	{
		// Runs before anything else so the text bags exist for every hero.
		InitOpponentsFromTextsArray();

		this._class = _class;
        _data = HeroDatabase.GetHero(_class);
		this._atomNumber = _atomNumber;

        _nickName = string.Empty;

		_kills = 0;
		_healingReceived = 0;
        _knockoutDungeon = eDungeons.COUNT;
        _knockedOutBy = MonsterId.None;
        _statusEffect = eStatusEffects.None;
        _skillShapeshifter1Opponent = 0;
        _skillShapeshifter2Opponent = 0;
        _skillShapeshifter3Opponent = 0;
        _skillShapeshifter1 = 0;
        _skillShapeshifter2 = 0;

        if (IsShapeshifter())
        {
            // Each row sums to 7. After adding 1 to every entry, each attribute is at least 1 and
            // the total is 12. For example, row {4,2,1,0,0} becomes {5,3,2,1,1}, and the shuffle
            // then decides which attribute gets which value.
            int[][] distributes = new int[7][]
            {
                new int[5] { 7, 0, 0, 0, 0 },
                new int[5] { 6, 1, 0, 0, 0 },
                new int[5] { 5, 2, 0, 0, 0 },
                new int[5] { 5, 1, 1, 0, 0 },
                new int[5] { 4, 3, 0, 0, 0 },
                new int[5] { 4, 2, 1, 0, 0 },
                new int[5] { 4, 1, 1, 1, 0 },
            };

            int randomDistributeIndex = GeneralExtensions.RandomIndex<int[]>(distributes);

            _distributesForShapeshifter = new List<int>();
            for (int i = 0; i < 5; i++)
            {
                _distributesForShapeshifter.Add(1 + distributes[randomDistributeIndex][i]);
            }

            GeneralExtensions.Shuffle<int>(_distributesForShapeshifter);

            _activesForShapeshifter = new List<eItemActiveClasses>();
            _activesForShapeshifter.Add(eItemActiveClasses.Skill_Shapeshifter_1_RandomOne);
            _activesForShapeshifter.Add(eItemActiveClasses.Skill_Shapeshifter_2_RandomTwo);
        }

        // Must follow the shapeshifter setup, because GetSkillClass reads _activesForShapeshifter
        // for that class.
        for (int i = 0; i < _skillItems.Length; i++)
        {
            _skillItems[i] = new WeakActiveItem(GetSkillClass(i));
        }
	}

	public Hero(
        EncryptedBinaryReader endOfYearData)
	{
		InitOpponentsFromTextsArray();

		// Reads fields in the order WriteToEndOfYearData writes them: class, index, nickname, then
		// the shapeshifter spread.
		this._class = endOfYearData.ReadEnum<eHeroesClasses>();
        _data = HeroDatabase.GetHero(_class);
		this._atomNumber = endOfYearData.ReadObscuredInt();

        // Streams with a format below 12 carry no nickname, so the hero falls back to the
        // generated one.
        if (endOfYearData.formatVersion >= 12)
        {
            _nickName = endOfYearData.ReadString();
        }
        else
        {
            _nickName = string.Empty;
        }

        // Skill items and shapeshifter actives are not built here. LoadFromSavedDataPart2 creates
        // them from the save.
        if (IsShapeshifter())
        {
            _distributesForShapeshifter = new List<int>();
            for (int i = 0; i < 5; i++)
            {
                _distributesForShapeshifter.Add(endOfYearData.ReadInt());
            }
        }
    }

    public eItemActiveClasses GetSkillClass(int skillActiveIndex)
    {
        if (IsShapeshifter())
        {
            return _activesForShapeshifter[skillActiveIndex];
        }

        // Tries every enum value from 0 to 115 and matches by name. For example, index 0 looks for
        // a Skill-type class named like Skill_<class>_1_…; the && keeps names of other types from
        // being split.
        for (int i = 0; i < 116; i++)
        {
            eItemActiveClasses activeClass = (eItemActiveClasses)i;

            if (ItemActiveDatabase.GetActiveType(activeClass) == eItemActiveTypes.Skill
                && activeClass.ToString().Split('_')[1].Equals(_class.ToString()))
            {
                if (activeClass.ToString().Split('_')[2].Equals((skillActiveIndex + 1).ToString()))
                {
                    return activeClass;
                }
            }
        }

        // COUNT means no matching skill name was found.
        return eItemActiveClasses.COUNT;
    }

    public HeroData GetData()
    {
        return _data;
    }

	public void WriteToEndOfYearData(EncryptedFileWriter endOfYearData)
	{
		endOfYearData.Write(_class);
		endOfYearData.Write(_atomNumber);
        endOfYearData.Write2(_nickName);

        if (IsShapeshifter())
        {
            for (int i = 0; i < 5; i++)
            {
                endOfYearData.Write(_distributesForShapeshifter[i]);
            }
        }
    }

	/// <summary>
	/// Write order must match LoadFromSavedDataPart1 exactly. _DEX is written in part 2, not here;
	/// INT, level, experience, health, attribute points and items used come last.
	/// </summary>
	public void WriteToSavedDataPart1(
		EncryptedFileWriter endOfYearData)
	{
		endOfYearData.Write(_LIF);
		endOfYearData.Write(_FAI);
		endOfYearData.Write(_STR);

		for (int i = 0; i < _activeItems.Length; i++)
		{
            // Writes a presence flag first, and the item only when the slot is filled.
            // LoadFromSavedDataPart1 reads the same flag.
            if (endOfYearData.WriteIsNotNull(_activeItems[i]))
            {
                _activeItems[i].Serialize(endOfYearData);
            }
		}

		for (int i = 0; i < _passiveItems.Length; i++)
		{
            if (endOfYearData.WriteIsNotNull(_passiveItems[i]))
            {
                _passiveItems[i].Serialize(endOfYearData);
            }
        }

		endOfYearData.Write(_knockouts);
		endOfYearData.Write(_knockoutBattle);
		endOfYearData.Write(_damageDealt);
		endOfYearData.Write(_damageTaken);
		endOfYearData.Write(_healingDone);
		endOfYearData.Write(_kills);
		endOfYearData.Write(_healingReceived);
        endOfYearData.Write(_knockoutDungeon);
        endOfYearData.Write(_knockedOutBy);
        endOfYearData.Write(_statusEffect);
        endOfYearData.Write(_INT);
        endOfYearData.Write(level);
        endOfYearData.Write(currentExp);
        endOfYearData.Write(currentHP);
        endOfYearData.Write(availableAttributePoints);
        endOfYearData.Write(_skillsUsed);
    }

    public void WriteToSavedDataPart2(
        EncryptedFileWriter endOfYearData)
    {
        endOfYearData.Write(_DEX);
        // The two shapeshifter skill classes come before the skill items, so the loader can
        // resolve each item's class.
        if (IsShapeshifter())
        {
            endOfYearData.Write(_activesForShapeshifter[0]);
            endOfYearData.Write(_activesForShapeshifter[1]);
        }
        for (int i = 0; i < _skillItems.Length; i++)
        {
            _skillItems[i].Serialize(endOfYearData);
        }
        endOfYearData.Write(_skillShapeshifter1Opponent);
        endOfYearData.Write(_skillShapeshifter2Opponent);
        endOfYearData.Write(_skillShapeshifter3Opponent);
        endOfYearData.Write(_skillShapeshifter1);
        endOfYearData.Write(_skillShapeshifter2);
    }

    public void LoadFromSavedDataPart1(
        EncryptedBinaryReader endOfYearData)
    {
        _LIF = endOfYearData.ReadObscuredInt();
        _FAI = endOfYearData.ReadObscuredInt();
        _STR = endOfYearData.ReadObscuredInt();

        for (int i = 0; i < _activeItems.Length; i++)
        {
            // A false flag leaves the slot as it already was.
            if (endOfYearData.ReadBool())
            {
                // Item2.Load dispatches on the stored type tag, and only the active-item field of
                // the result is kept.
                _activeItems[i] = Item2.Load(endOfYearData).activeItem;
            }
        }

        for (int i = 0; i < _passiveItems.Length; i++)
        {
            if (endOfYearData.ReadBool())
            {
                _passiveItems[i] = Item2.Load(endOfYearData).passiveItem;
            }
        }

        _knockouts = endOfYearData.ReadObscuredInt();
        _knockoutBattle = endOfYearData.ReadObscuredInt();
        _damageDealt = endOfYearData.ReadObscuredInt();
        _damageTaken = endOfYearData.ReadObscuredInt();
        _healingDone = endOfYearData.ReadObscuredInt();
        _kills = endOfYearData.ReadObscuredInt();
        endOfYearData.ReadInt(ref _healingReceived);
        endOfYearData.ReadEnum<eDungeons>(ref _knockoutDungeon);
        endOfYearData.ReadEnum<MonsterId>(ref _knockedOutBy);
        endOfYearData.ReadEnum<eStatusEffects>(ref _statusEffect);
        endOfYearData.ReadInt(ref _INT);
        endOfYearData.ReadInt(ref level);
        endOfYearData.ReadInt(ref currentExp);
        endOfYearData.ReadInt(ref currentHP);
        endOfYearData.ReadInt(ref availableAttributePoints);
        endOfYearData.ReadInt(ref _skillsUsed);
    }

    public void LoadFromSavedDataPart2(
        EncryptedBinaryReader endOfYearData)
    {
        _DEX = endOfYearData.ReadObscuredInt();
        if (IsShapeshifter())
        {
            // These must be read before the skill items below, because GetSkillClass looks them up
            // for shapeshifters.
            _activesForShapeshifter = new List<eItemActiveClasses>();
            _activesForShapeshifter.Add(endOfYearData.ReadEnum<eItemActiveClasses>());
            _activesForShapeshifter.Add(endOfYearData.ReadEnum<eItemActiveClasses>());
        }
        for (int i = 0; i < _skillItems.Length; i++)
        {
            // Each slot is rebuilt from its resolved class plus its saved state.
            _skillItems[i] = new WeakActiveItem(GetSkillClass(i), endOfYearData);
        }
        endOfYearData.ReadInt(ref _skillShapeshifter1Opponent);
        endOfYearData.ReadInt(ref _skillShapeshifter2Opponent);
        endOfYearData.ReadInt(ref _skillShapeshifter3Opponent);
        endOfYearData.ReadInt(ref _skillShapeshifter1);
        endOfYearData.ReadInt(ref _skillShapeshifter2);
    }

    public string GetBiography()
	{
        return _data.Biography;
    }

	public string GetRaceName()
	{
        return StringTable.RaceName(_data.Race);
    }

    public static string GetClassAttribute(int classIndex)
	{
		string attribute = NounData.NounFormsByGroup[4][classIndex].Singular;

		// Multi-word nouns are cut at the first space before the suffix is added.
		if (attribute.Contains(" "))
		{
            attribute = GeneralExtensions.TrimBeforeFirst(attribute, " ");
        }

        // Capitalizes the first letter and appends "ly", so "quick" becomes "Quickly". An empty
        // noun would fail at attribute[0].
        attribute = attribute[0].ToString().ToUpper() + attribute.Substring(1) + "ly";
		attribute = attribute.Replace("lly", "ly");

		return attribute;
	}

	public void SetNickname(string nickName)
	{
		// Trimming turns a blank entry into an empty string, which GetNickname treats as no
		// nickname. A null argument throws.
		_nickName = nickName.Trim();
    }

	public string GetNickname()
	{
		// A custom nickname wins. Otherwise shapeshifters get an adverb built from the noun at
		// _atomNumber, and the rest get a Notes entry.
		if (_nickName != string.Empty)
		{
            return _nickName;
        }
		else if (IsShapeshifter())
		{
			return GetClassAttribute(_atomNumber);
		}

		// Keeps the index inside Notes and saves the result. With 3 notes, an index of 5 becomes 2
		// for this and all later calls.
		_atomNumber = Globals.ClampInt(_atomNumber, 0, _data.Notes.Count - 1);

		return _data.Notes[_atomNumber];
    }

    public int GetAtomNumber()
    {
        return _atomNumber;
    }

    public string GetRawNickname()
    {
        return _nickName;
    }

    public bool IsShapeshifter()
	{
        return _class == eHeroesClasses.Shapeshifter;
    }

    public int GetAttribute(eHeroAttributes heroAttribute)
    {
        if (IsShapeshifter())
        {
            // Uses the attribute's enum value as the index into the shuffled five-value spread.
            return _distributesForShapeshifter[(int)heroAttribute];
        }

        switch (heroAttribute)
        {
            case eHeroAttributes.LIF:
                return _data.BaseStat1;
            case eHeroAttributes.FAI:
                return _data.BaseStat5;
            case eHeroAttributes.DEX:
                return _data.BaseStat4;
            case eHeroAttributes.STR:
                return _data.BaseStat2;
            case eHeroAttributes.INT:
                return _data.BaseStat3;
        }

        return 0;
    }

    public eItemActiveClasses GetRandomActiveFromShapeshifter(int skillActiveIndex)
    {
        eItemActiveClasses newActiveClass = eItemActiveClasses.COUNT;

        // Rerolls until the roll matches neither skill slot's current class nor either placeholder
        // skill. COUNT marks a rejected roll.
        while (newActiveClass == eItemActiveClasses.COUNT)
        {
            newActiveClass = (eItemActiveClasses)RandomUtil.RandomIntInRange(56, 116);

            if (newActiveClass == _skillItems[0].ActiveClass
                || newActiveClass == _skillItems[1].ActiveClass
                || newActiveClass == eItemActiveClasses.Skill_Shapeshifter_1_RandomOne
                || newActiveClass == eItemActiveClasses.Skill_Shapeshifter_2_RandomTwo)
            {
                newActiveClass = eItemActiveClasses.COUNT;
            }
        }

        // Only the stored class changes; the WeakActiveItem in that slot stays as it is.
        _activesForShapeshifter[skillActiveIndex] = newActiveClass;

        return newActiveClass;
    }

    private void InitOpponentsFromTextsArray()
    {
        opponentsFromTexts = new List<int>[10];

        for (int i = 0; i < opponentsFromTexts.Length; i++)
        {
            opponentsFromTexts[i] = new List<int>();
        }
    }

    public string GetRandomTextFromArray(eHeroTexts text)
    {
        int textIndex = (int)text;

        if (IsShapeshifter())
        {
            // Shapeshifters borrow a random line from a randomly chosen class, with no bag, so
            // repeats can happen.
            eHeroesClasses anotherClass = (eHeroesClasses)RandomUtil.RandomIntInRange(0, 29);

            return GeneralExtensions.PickRandom<string>(HeroDatabase.GetHero(anotherClass).Sections[textIndex]);
        }

        // When a kind's bag is empty, it is refilled with every line index and shuffled. Popping
        // from the end then gives each line once before any repeats. For 3 lines, a shuffle to
        // {2,0,1} yields 1, 0, 2, and then the bag refills.
        if (GeneralExtensions.IsEmpty<int>(opponentsFromTexts[textIndex]))
        {
            for (int i = 0; i < _data.Sections[textIndex].Count; i++)
	        {
                opponentsFromTexts[textIndex].Add(i);
            }

            GeneralExtensions.Shuffle<int>(opponentsFromTexts[textIndex]);
        }

        return _data.Sections[textIndex][GeneralExtensions.PopLast<int>(opponentsFromTexts[textIndex])];
    }
}
