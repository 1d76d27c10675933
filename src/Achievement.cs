/// <summary>
/// Base class for achievement kinds. The constructor looks up the definition by id and reads one
/// unlocked flag from the reader when one is given; without a reader the achievement starts locked.
/// Save writes the id and then the flag, but the constructor reads only the flag, so its reader
/// must already be past the id. Each Matches* method casts the untyped data to what its Check* hook
/// expects and calls that hook on the instance passed in, not on this one. Every Check* default
/// returns false, so a subclass answers only the checks it overrides.
/// </summary>
public abstract class Achievement
{
    /// <summary>
    /// Set first in the base constructor, so subclass constructors can already read its
    /// requirements. Every accessor below reads from it.
    /// </summary>
    protected Achievement2 Data;
    private bool unlocked;
    public Achievement(int definitionId, EncryptedBinaryReader achievementData)
    {
        Data = AchievementDatabase.FindById(definitionId);
        if (achievementData != null)
        {
            // Consumes exactly one bool, the same value Save writes second.
            unlocked = achievementData.ReadBool();
        }
        else
        {
            unlocked = false;
        }
    }
    public void Save(EncryptedFileWriter stream)
    {
        // Id comes before the flag, and a reader of this stream has to take them in that order.
        stream.Write(Data.Id);
        stream.Write(unlocked);
    }
    public bool IsUnlocked()
    {
        return unlocked;
    }
    public int GetLevel()
    {
        return Data.Id;
    }
    public string GetTitle()
    {
        return Data.Name;
    }
    public string GetDescription()
    {
        return Data.Description;
    }
    public bool HasUnlockedHero()
    {
        // COUNT serves as the marker for "no hero"; any other class counts as an unlocked hero.
        return Data.HeroClass != HeroDatabase.eHeroesClasses.COUNT;
    }
    public HeroDatabase.eHeroesClasses GetUnlockedHero()
    {
        return Data.HeroClass;
    }
    public string GetAchievementKey()
    {
        return "Achievement_" + Data.Key;
    }
    public string GetSpriteName()
    {
        return Data.FormatId();
    }
    public virtual bool HasProgress()
    {
        return false;
    }
    public virtual int GetProgress()
    {
        return 0;
    }
    public virtual int GetMaxProgress()
    {
        // Progress 0 of 1 is the default pair for achievements that do not track progress.
        return 1;
    }
    protected string GetValue()
    {
        // Casts the first requirement; the cast throws InvalidCastException when that element is
        // not a string.
        return (string)Extensions.GeneralExtensions.GetFirst<object>(Data.Requirements);
    }
    protected int GetIntValue()
    {
        // Unboxing needs a boxed int exactly; a boxed long or short throws rather than converting.
        return (int)Extensions.GeneralExtensions.GetFirst<object>(Data.Requirements);
    }
    protected T GetValue<T>()
    {
        return (T)Extensions.GeneralExtensions.GetFirst<object>(Data.Requirements);
    }
    protected string GetValue(int index)
    {
        // Indexed variants read one requirement by position; an index past the end throws.
        return (string)Data.Requirements[index];
    }
    protected int GetIntValue(int index)
    {
        return (int)Data.Requirements[index];
    }
    protected T GetValue<T>(int index)
    {
        return (T)Data.Requirements[index];
    }
    public void Unlock()
    {
        unlocked = true;
    }
    public bool MatchesEnemyList(Achievement derivedInstance, object data)
    {
        // A non-list data value throws InvalidCastException here.
        return derivedInstance.CheckEnemyList((System.Collections.Generic.List<CharacterEnemy>)data);
    }
    public bool MatchesNpcs(Achievement derivedInstance, object data)
    {
        // Data is ignored by every check that takes no argument.
        return derivedInstance.CheckNpcs();
    }
    public bool MatchesHeroStat(Achievement derivedInstance, object data)
    {
        return derivedInstance.CheckHeroStat();
    }
    public bool MatchesResource(Achievement derivedInstance, object data)
    {
        return derivedInstance.CheckResource();
    }
    public bool MatchesCampaignProgress(Achievement derivedInstance, object data)
    {
        return derivedInstance.CheckCampaignProgress();
    }
    public bool MatchesEventCount(Achievement derivedInstance, object data)
    {
        System.Collections.Generic.List<int> values = (System.Collections.Generic.List<int>)data;
        // Element 0 is the event id and element 1 the reported value; a list with fewer than two
        // elements throws. For example, [id of EnigmusB, 1] calls CheckEventCount(EnigmusB, 1).
        return derivedInstance.CheckEventCount((EventCatalog.eEvents)values[0], values[1]);
    }
    public bool MatchesAllEvents(Achievement derivedInstance, object data)
    {
        return derivedInstance.CheckAllEvents();
    }
    public bool MatchesCampaignId(Achievement derivedInstance, object data)
    {
        return derivedInstance.CheckCampaignId((int)data);
    }
    public bool MatchesHeroLevels(Achievement derivedInstance, object data)
    {
        return derivedInstance.CheckHeroLevels((CharacterHero[])data);
    }
    public bool MatchesHeroCount(Achievement derivedInstance, object data)
    {
        return derivedInstance.CheckHeroCount();
    }
    public bool MatchesHeroRoster(Achievement derivedInstance, object data)
    {
        return derivedInstance.CheckHeroRoster();
    }
    public bool MatchesValueEquals(Achievement derivedInstance, object data)
    {
        return derivedInstance.CheckValueEquals((int)data);
    }
    public bool MatchesFlag(Achievement derivedInstance, object data)
    {
        return derivedInstance.CheckFlag();
    }
    public bool MatchesValueAtMost(Achievement derivedInstance, object data)
    {
        return derivedInstance.CheckValueAtMost((int)data);
    }
    /// <summary>
    /// Each default below returns false, so an achievement passes only the checks its subclass
    /// overrides.
    /// </summary>
    public virtual bool CheckEnemyList(System.Collections.Generic.List<CharacterEnemy> data)
    {
        return false;
    }
    public virtual bool CheckNpcs()
    {
        return false;
    }
    public virtual bool CheckHeroStat()
    {
        return false;
    }
    public virtual bool CheckResource()
    {
        return false;
    }
    public virtual bool CheckCampaignProgress()
    {
        return false;
    }
    public virtual bool CheckEventCount(EventCatalog.eEvents eventId, int data)
    {
        return false;
    }
    public virtual bool CheckAllEvents()
    {
        return false;
    }
    public virtual bool CheckCampaignId(int data)
    {
        return false;
    }
    public virtual bool CheckHeroLevels(CharacterHero[] data)
    {
        return false;
    }
    public virtual bool CheckHeroCount()
    {
        return false;
    }
    public virtual bool CheckHeroRoster()
    {
        return false;
    }
    public virtual bool CheckValueEquals(int data)
    {
        return false;
    }
    public virtual bool CheckFlag()
    {
        return false;
    }
    public virtual bool CheckValueAtMost(int data)
    {
        return false;
    }
}
