/*
 * Wraps a Hero data record as a player-side battle character. Initialize builds item and skill
 * instances from the hero's stored entries, and RecalculateStats derives combat numbers from base
 * attributes plus item bonuses. The hero keeps the values that persist (level, experience,
 * attribute points, current HP), while this component holds derived stats and item instances.
 * Level-ups and attribute spending write back to the hero and rerun RecalculateStats, which also
 * resets out-of-range HP. Initialize must run first, because it fills the hero reference, the item
 * arrays and the selector button that the other methods use.
 */
using Extensions;
using UnityEngine;

public class CharacterHero : Character
{
	/// <summary>
	/// Set up with the hero in Initialize; its local z is offset by the sorting index, and the
	/// resulting local position becomes the reference UpdateBubblePosition works from.
	/// </summary>
	public SpeechBubble v_SpeechBubble;
	/// <summary>
	/// Holds the sorting base index passed to Initialize.
	/// </summary>
	public int Position;

	//----------------------------
	Hero hero;

	//----------------------------
	public ItemActive[] activeItems;
	/// <summary>
	/// Sized in Initialize: two active slots, three passive slots and one skill per hero skill
	/// entry; empty slots stay null, and the loops below skip nulls.
	/// </summary>
	public ItemPassive[] passiveItems;
	public ItemActiveSkill[] skills;
	/// <summary>
	/// Created only when Initialize gets isWithItems; otherwise it stays null.
	/// </summary>
	public ItemActive breakStunnedItem;


	//----------------------------
	Vector3 parentPosRef;

	//----------------------------
	public BattleGUI.ItemSlotKind OnSelected;
	/// <summary>
	/// Saved and restored by Serialize and Deserialize; CanLevelUp returns false while it is set.
	/// </summary>
	public bool isKnockedOut = false;
	public BehaviorAnimation animationBehavior;
	public BehaviorMove moveBehavior;
	/// <summary>
	/// Found as the child named Selector; SetSelectorEnabled moves it to local x 10000 when
	/// disabled.
	/// </summary>
	tk2dButton sprite_selector;
	public delegate void SelectedCallback(CharacterHero h);
	SelectedCallback onSelectedDelegate;

	//----------------------------
	public int Life;
	/// <summary>
	/// Derived values written by RecalculateStats: the five attributes include passive-item bonuses
	/// and clamping, and the rest are computed from them.
	/// </summary>
	public int Strength;
	public int Dexterity;
	public int Intelligence;
	public int Faith;
	public int MaxHealth;
	public int ResistanceFirst;
	public int ResistanceSecond;
	public int ResistanceThird;
	public int ResistanceFourth;
	public int PhysicalDamage;
	public int MagicalDamage;

	/// <summary>
	/// Indexed by the int value of eAnimationFrames; GetSpriteName appends the entry to the class
	/// name, and LoadFrameSprites reads all eight, where index 7 is the portrait returned by
	/// GetPortraitSpriteId.
	/// </summary>
	static readonly string[] animFramesNames =
	{
		"Idle_1", "Idle_2", "Walking", "Close", "Ranged", "Magic", "Pray", "Portrait"
	};

	//----------------------------
	public void Initialize(Hero hp, int _sortingBaseIdx, bool isWithItems)
	{
		// Presses on the selector go to EventSelector, which forwards them to the callback set by
		// SetSelectedCallback.
		sprite_selector = transform.FindChild("Selector").GetComponent<tk2dButton>();
		sprite_selector.ButtonDownEvent += EventSelector;

		Position = _sortingBaseIdx;
		hero = hp;

		// The arrays are allocated here so they are filled before RecalculateStats loops over
		// them.
		activeItems = new ItemActive[2];
		passiveItems = new ItemPassive[3];
		skills = new ItemActiveSkill[hero._skillItems.Length];

		Initialize(Faction.Player);

		for (int i = 0; i < hero._skillItems.Length; i++)
		{
			// Each stored skill entry gets its value overwritten with GameBalance.SecondaryOutput
			// before an instance is made, so the hero's own record changes here.
			hero._skillItems[i].value = GameBalance.SecondaryOutput;
			skills[i] = (ItemActiveSkill)Item.CreateActive(hero._skillItems[i]);
		}

		for (int i = 0; i < 2; i++)
		{
			// An empty active slot gets a Unique_Fist item only with isWithItems; otherwise it
			// stays null.
			if (hero._activeItems[i] == null)
			{
				if (isWithItems)
				{
					activeItems[i] = Item.CreateActive(ItemFactory.CreateUniqueActiveItem(ItemActiveDatabase.eItemActiveClasses.Unique_Fist, GameBalance.SecondaryOutput));
				}

			}
			else
			{
				activeItems[i] = Item.CreateActive(hero._activeItems[i]);
			}
		}

		for (int i = 0; i < 3; i++)
		{
			if (hero._passiveItems[i] == null)
			{
				passiveItems[i] = null;
			}
			else
			{
				passiveItems[i] = Item.CreatePassive(hero._passiveItems[i]);
			}
		}

		breakStunnedItem = null;
		if (isWithItems)
		{
			breakStunnedItem = Item.CreateActive(ItemFactory.CreateUniqueActiveItem(ItemActiveDatabase.eItemActiveClasses.Unique_BreakStunned, GameBalance.SecondaryOutput));
		}

		// Runs after the item arrays are filled, since passive and active items feed the derived
		// stats.
		RecalculateStats();

		v_SpeechBubble.Setup(hero);
		GeneralExtensions.SetLocalZ(v_SpeechBubble, GeneralExtensions.GetLocalPosition(v_SpeechBubble).z + _sortingBaseIdx);

		parentPosRef = GeneralExtensions.GetLocalPosition(v_SpeechBubble);

		SetSkillsVisible(false);
		SetSelectorEnabled(false);
	}

	//----------------------------
	public void Serialize(EncryptedFileWriter p_save)
	{
		// The write order (knock-out flag, effect count, then each effect) must match what
		// Deserialize and LoadStatusEffects read back.
		p_save.Write(isKnockedOut);

		p_save.Write(StatusEffects.Count);
		for (int i = 0; i < StatusEffects.Count; i++)
		{
			StatusEffects[i].Serialize(p_save);
		}
	}

	//----------------------------
	public void Deserialize(EncryptedBinaryReader loadData)
	{
		isKnockedOut = loadData.ReadBool();

		LoadStatusEffects(loadData);
	}

	//----------------------------
	public void AttachAnimationBehavior()
	{
		gameObject.AddComponent<BehaviorAnimation>();
		animationBehavior = GetComponent<BehaviorAnimation>();

		// The component is initialized right after it is attached, so the field is usable as soon
		// as this returns.
		animationBehavior.Initialize();
	}

	//----------------------------
	public void AttachMoveBehavior()
	{
		gameObject.AddComponent<BehaviorMove>();
		moveBehavior = GetComponent<BehaviorMove>();

		moveBehavior.EnsureInitialized();
	}

	//----------------------------
	public void RecalculateStats()
	{
		// Starts from the hero's base attributes on every call, so repeated calls don't stack item
		// bonuses.
		Life = hero._LIF;
		Strength = hero._STR;
		Dexterity = hero._DEX;
		Intelligence = hero._INT;
		Faith = hero._FAI;

		//------------------------
		for (int i = 0; i < passiveItems.Length; i++)
		{
			if (passiveItems[i] != null)
			{
				Life += passiveItems[i].GetAttributeBonus(eHeroAttributes.LIF);
				Strength += passiveItems[i].GetAttributeBonus(eHeroAttributes.STR);
				Dexterity += passiveItems[i].GetAttributeBonus(eHeroAttributes.DEX);
				Intelligence += passiveItems[i].GetAttributeBonus(eHeroAttributes.INT);
				Faith += passiveItems[i].GetAttributeBonus(eHeroAttributes.FAI);
			}
		}

		// Life stays within 1..99999 and the other attributes at 0 or above, whatever the item
		// bonuses. Example: base STR 3 with a -5 bonus gives -2, which is clamped to 0.
		Life = Globals.ClampInt(Life, 1, 99999);
		Globals.ClampNonNegative(ref Strength);
		Globals.ClampNonNegative(ref Dexterity);
		Globals.ClampNonNegative(ref Intelligence);
		Globals.ClampNonNegative(ref Faith);

		//------------------------
		MaxHealth = Globals.RoundToInt((Life * GameBalance.GetHasteStart() +
							   (Strength + Dexterity + Intelligence + Faith) * GameBalance.GetHasteEnd()) * GameBalance.GetResistBase());

		// Each resistance weights the four attributes with the same four GameBalance factors but
		// in rotated order, so Strength leads the first, Dexterity the second, Intelligence the
		// third and Faith the fourth.
		ResistanceFirst = computeAttGraphicPower(Strength, Dexterity, Faith, Intelligence);
		ResistanceSecond = computeAttGraphicPower(Dexterity, Strength, Intelligence, Faith);
		ResistanceThird = computeAttGraphicPower(Intelligence, Faith, Dexterity, Strength);
		ResistanceFourth = computeAttGraphicPower(Faith, Intelligence, Strength, Dexterity);

		//------------------------
		PhysicalDamage = computeCharacNormalAtk(Strength + Dexterity, Intelligence + Faith, eDamageTypes.Physical);
		MagicalDamage = computeCharacNormalAtk(Intelligence + Faith, Strength + Dexterity, eDamageTypes.Magical);

		//------------------------
		for (int i = 0; i < passiveItems.Length; i++)
		{
			if (passiveItems[i] != null)
			{
				// Flat item bonuses are added after the formula and are not clamped: passive low
				// and high bonuses, then active-item shield damage per type.
				PhysicalDamage += passiveItems[i].GetBonusLow();
				MagicalDamage += passiveItems[i].GetBonusHigh();
			}
		}

		for (int i = 0; i < activeItems.Length; i++)
		{
			if (activeItems[i] != null)
			{
				PhysicalDamage += activeItems[i].GetShieldDamage(eDamageTypes.Physical);
				MagicalDamage += activeItems[i].GetShieldDamage(eDamageTypes.Magical);
			}
		}

		//------------------------
		if (hero.currentHP < 0 || hero.currentHP > MaxHealth)
		{
			// HP that is negative or above the new maximum is set to full, not capped; HP within
			// 0..MaxHealth is kept. Example: with max 100, HP 110 becomes 100, and HP -1 also
			// becomes 100.
			hero.currentHP = MaxHealth;
		}
	}

	//----------------------------
	int computeAttGraphicPower(int p_att1, int p_att2, int p_att3, int p_att4)
	{
		float f_att1 = p_att1;
		float f_att2 = p_att2;
		float f_att3 = p_att3;
		float f_att4 = p_att4;

		// The attributes were converted to float, so the weighted sum keeps its fractions and is
		// rounded only once, at the end.
		return Globals.RoundToInt((f_att1 * GameBalance.GetSpreadStart() +
						f_att2 * GameBalance.GetSpreadEnd() +
						f_att3 * GameBalance.GetPowerStart() +
						f_att4 * GameBalance.GetPowerEnd()) *
						GameBalance.GetResistBase());
	}

	//----------------------------
	int computeCharacNormalAtk(int carac1, int carac2, eDamageTypes p_type)
	{
		float c1 = carac1;
		float c2 = carac2;

		float f_normalAtk = (c1 * GameBalance.GetReachStart() +
						  c2 * GameBalance.GetReachEnd()) * GameBalance.GetResistBase();

		return Globals.RoundToInt(f_normalAtk);
	}

	//----------------------------
	public float GetItemElementBonus(eElements p_element)
	{
		float bonusPercent = 0f;

		for (int i = 0; i < passiveItems.Length; i++)
		{
			if (passiveItems[i] != null)
			{
				bonusPercent += passiveItems[i].GetElementBonus(p_element);
			}
		}

		return bonusPercent;
	}

	//----------------------------
	public void GetElementRelation(eElements p_element, ref float damageMultiplier, ref eElementRelations r_eR)
	{
		// The Special element ignores item bonuses and is always neutral.
		if (p_element == eElements.Special)
		{
			damageMultiplier = 1f;
			r_eR = eElementRelations.Neutral;
		}
		else
		{
			// Item bonuses reduce the multiplier. A total of 0.25 gives 0.75 and Weak, a negative
			// total gives a value above 1 and Strong, and a total of 1 or more gives 0 or less and
			// Absorb; Absorb is checked last, so it overrides Weak.
			damageMultiplier = 1f - GetItemElementBonus(p_element);
			r_eR = eElementRelations.Neutral;

			if (damageMultiplier > 1f)
			{
				r_eR = eElementRelations.Strong;
			}
			if (damageMultiplier < 1f)
			{
				r_eR = eElementRelations.Weak;
			}
			if (damageMultiplier <= 0f)
			{
				r_eR = eElementRelations.Absorb;
			}
		}
	}

	//----------------------------
	public override float GetResistance(eStatusEffects p_se)
	{
		if (p_se == eStatusEffects.None)
		{
			// Any other effect's resistance is the plain, uncapped sum of the passive-item status
			// bonuses.
			return 0f;
		}

		float bonusPercent = 0f;

		for (int i = 0; i < passiveItems.Length; i++)
		{
			if (passiveItems[i] != null)
			{
				bonusPercent += passiveItems[i].GetStatusBonus(p_se);
			}
		}

		return bonusPercent;
	}

	//----------------------------
	protected override void LoadFrameSprites()
	{
		FrameSpriteIds = new int[8];

		for (int i = 0; i < 8; i++)
		{
			// The frame index is cast to eAnimationFrames and back in GetSpriteName, so entry i of
			// animFramesNames fills FrameSpriteIds[i].
			FrameSpriteIds[i] = Sprite.GetSpriteIdByName(GetSpriteName(hero._class, (eAnimationFrames)i));
		}
	}

	//----------------------------
	public tk2dButton GetSelectorButton()
	{
		return sprite_selector;
	}

	//----------------------------
	public int GetPortraitSpriteId()
	{
		return FrameSpriteIds[7];
	}

	//----------------------------
	public override string GetName()
	{
		return hero.GetNickname();
	}

	//----------------------------
	public string GetTitle()
	{
		return hero.GetBiography();
	}

	//----------------------------
	public string GetSubtitle()
	{
		return hero.GetRaceName();
	}

	//----------------------------
	public int GetLevel()
	{
		return hero.level;
	}

	//----------------------------
	public int GetExperience()
	{
		return hero.currentExp;
	}

	//----------------------------
	public int GetSkillPoints()
	{
		return hero.availableAttributePoints;
	}

	//----------------------------
	public Hero GetHeroData()
	{
		return hero;
	}

	//----------------------------
	public override int GetHealth()
	{
		return hero.currentHP;
	}

	//----------------------------
	public override int GetMaxHealth()
	{
		return MaxHealth;
	}

	//----------------------------
	public override void SetHealth(int newHp)
	{
		hero.currentHP = newHp;
		ClampHealth();
	}

	//----------------------------
	public override int GetBaseDefense()
	{
		return PhysicalDamage;
	}

	//----------------------------
	public override int GetBaseAttack()
	{
		return MagicalDamage;
	}

	//----------------------------
	public bool TryLevelUp()
	{
		bool hasEvolve = false;

		// Loops so that experience enough for several levels grants all of them in one call.
		// Example: at level 2 with experience at or above ExpTable[4], both levels 3 and 4 are
		// gained. Each level adds GetLevelStep points, recalculates stats and resets every skill.
		while (hero.level < GameBalance.MaxLevel &&
			   hero.currentExp >= GameBalance.ExpTable[hero.level + 1])
		{
			hasEvolve = true;

			hero.level++;
			hero.availableAttributePoints += GameBalance.GetLevelStep();

			RecalculateStats();

			for (int i = 0; i < skills.Length; i++)
			{
				skills[i].ResetState();
			}
		}

		return hasEvolve;
	}

	//----------------------------
	public int GetBaseAttribute(eHeroAttributes chosenAttribute)
	{
		return hero.GetAttribute(chosenAttribute);
	}

	//returns false if can not
	public bool TryIncreaseAttribute(eHeroAttributes chosenAttributeName)
	{
		// Spends one point per call; the amount added comes from hero.GetAttribute, so one point
		// may raise the attribute by more than one.
		if (hero.availableAttributePoints <= 0)
		{
			return false;
		}
		hero.availableAttributePoints--;
		int pointsToAdd = GetBaseAttribute(chosenAttributeName);

		switch (chosenAttributeName)
		{
			case eHeroAttributes.LIF:
				hero._LIF += pointsToAdd;
				break;
			case eHeroAttributes.FAI:
				hero._FAI += pointsToAdd;
				break;
			case eHeroAttributes.DEX:
				hero._DEX += pointsToAdd;
				break;
			case eHeroAttributes.STR:
				hero._STR += pointsToAdd;
				break;
			case eHeroAttributes.INT:
				hero._INT += pointsToAdd;
				break;
		}

		// The old maximum is kept so a living hero gains as much current HP as the maximum rose,
		// capped at the new maximum; a hero who is not alive gains none.
		int lastHpMax = MaxHealth;
		RecalculateStats();

		if (IsAlive())
		{
			hero.currentHP += MaxHealth - lastHpMax;
			if (hero.currentHP > MaxHealth)
			{
				hero.currentHP = MaxHealth;
			}
		}

		return true;
	}

	//----------------------------
	public void UpdateBubblePosition(float f_originX)
	{
		// Shifts the bubble opposite to the character's offset from f_originX. Example: reference
		// x 2, character x 5 and origin 3 give bubble x 0.
		GeneralExtensions.SetLocalX(v_SpeechBubble, parentPosRef.x - (GeneralExtensions.GetLocalPosition(this).x - f_originX));
	}

	//----------------------------
	public void SetActiveItemsVisible(bool p_val)
	{
		for (int i = 0; i < activeItems.Length; i++)
		{
			if (activeItems[i] != null)
			{
				if (p_val)
				{
					GeneralExtensions.Activate(activeItems[i]);
				}
				else
				{
					GeneralExtensions.Deactivate(activeItems[i]);
				}
			}
		}
	}

	//----------------------------
	public void SetSkillsVisible(bool p_val)
	{
		for (int i = 0; i < skills.Length; i++)
		{
			if (skills[i] != null)
			{
				if (p_val)
				{
					GeneralExtensions.Activate(skills[i]);
				}
				else
				{
					GeneralExtensions.Deactivate(skills[i]);
				}
			}
		}
	}

	//----------------------------
	public void SetBreakStunnedItemVisible(bool p_val)
	{
		SetActiveItemsVisible(p_val);
		SetSkillsVisible(p_val);

		if (breakStunnedItem != null)
		{
			// The break-stunned item is deactivated here whatever p_val is.
			GeneralExtensions.Deactivate(breakStunnedItem);
		}
	}

	//----------------------------
	public void SetPassiveItemsVisible(bool p_val)
	{
		for (int i = 0; i < passiveItems.Length; i++)
		{
			if (passiveItems[i] != null)
			{
				if (p_val)
				{
					GeneralExtensions.Activate(passiveItems[i]);
				}
				else
				{
					GeneralExtensions.Deactivate(passiveItems[i]);
				}
			}
		}
	}

	//----------------------------
	public int GetItemSlotIndex(ItemActive p_skill)
	{
		// Active slots are searched before skills, and each returns its own array index, so the
		// first slot of either array gives 0; an item found in neither also gives 0.
		for (int i = 0; i < activeItems.Length; i++)
		{
			if (activeItems[i] != null &&
				   activeItems[i] == p_skill)
			{
				return i;
			}
		}

		for (int i = 0; i < skills.Length; i++)
		{
			if (skills[i] != null &&
				   skills[i] == p_skill)
			{
				return i;
			}
		}

		return 0;
	}

	//----------------------------
	public int GetItemAttributeBonus(eHeroAttributes p_att)
	{
		// Counts the hero's attribute entries that match p_att, each worth NounData.FormatVersion,
		// and scales the sum by GameBalance.GetLevelBaseAlias.
		int v_bonus = 0;

		for (int i = 0; i < hero._attributeEntries.Length; i++)
		{
			eHeroAttributes att = hero._attributeEntries[i].Attribute;
			if (att == p_att)
			{
				v_bonus += NounData.FormatVersion;
			}
		}

		return v_bonus * GameBalance.GetLevelBaseAlias();
	}

	//----------------------------
	public void ApplyItemBonuses()
	{
		// Adds to the hero's stored base attributes, so every call adds again; RecalculateStats
		// then rebuilds the derived stats.
		hero._LIF += GetItemAttributeBonus(eHeroAttributes.LIF);
		hero._STR += GetItemAttributeBonus(eHeroAttributes.STR);
		hero._DEX += GetItemAttributeBonus(eHeroAttributes.DEX);
		hero._INT += GetItemAttributeBonus(eHeroAttributes.INT);
		hero._FAI += GetItemAttributeBonus(eHeroAttributes.FAI);
		RecalculateStats();
	}

	//----------------------------
	public eGender GetGender()
	{
		return hero.GetData().Gender;
	}

	//----------------------------
	public bool IsReady()
	{
		return hero.IsShapeshifter();
	}

	//----------------------------
	public override bool IsBoss()
	{
		return false;
	}

	//----------------------------
	public bool CanLevelUp()
	{
		return IsAlive() && !isKnockedOut;
	}

	//----------------------------
	public void SetSelectorEnabled(bool itIs)
	{
		// Disabling also moves the button to local x 10000, and enabling puts it back at 0.
		GeneralExtensions.SetButtonEnabled(sprite_selector, itIs, false);
		if (itIs)
		{
			GeneralExtensions.SetLocalX(sprite_selector, 0f);
		}
		else
		{
			GeneralExtensions.SetLocalX(sprite_selector, 10000f);
		}
	}

	//----------------------------
	public void SetSelectedCallback(SelectedCallback onSelectedDelegate)
	{
		this.onSelectedDelegate = onSelectedDelegate;
	}

	//----------------------------
	public void EventSelector(tk2dButton btn)
	{
		// If no callback is registered, a press does nothing.
		if (onSelectedDelegate != null)
		{
			onSelectedDelegate(this);
		}
	}

	//----------------------------
	public int GetBaseStat(eHeroAttributes p_attr)
	{
		switch (p_attr)
		{
			case eHeroAttributes.LIF: return Life;
			case eHeroAttributes.STR: return Strength;
			case eHeroAttributes.DEX: return Dexterity;
			case eHeroAttributes.INT: return Intelligence;
			case eHeroAttributes.FAI: return Faith;
		}
		// -1 marks an attribute outside these five.
		return -1;
	}

	//----------------------------
	public int GetItemSlot(ItemActive p_item)
	{
		// Slot numbering puts active items at 0 and 1 and skills from 2 up; IsUsable decides which
		// array is searched, and -1 means not found.
		if (p_item.IsUsable())
		{
			for (int i = 0; i < skills.Length; i++)
			{
				if (p_item == skills[i])
				{
					return i + 2;
				}
			}
		}
		else
		{
			for (int i = 0; i < activeItems.Length; i++)
			{
				if (p_item == activeItems[i])
				{
					return i;
				}
			}
		}

		return -1;
	}

	//----------------------------
	public ItemActive GetActiveItemAt(int p_spriteId)
	{
		// Reverses GetItemSlot's numbering: 0 and 1 read activeItems, and any other value reads
		// skills at that value minus 2, so 3 gives skills[1].
		if (p_spriteId >= 0 && p_spriteId < activeItems.Length)
		{
			return activeItems[p_spriteId];
		}
		else
		{
			return skills[p_spriteId - 2];
		}
	}	

	//----------------------------
	public void ResetHealth2()
	{
		// Uses the maximum from the last RecalculateStats.
		hero.currentHP = GetMaxHealth();
	}

	//----------------------------
	public bool HasItemEquipped(Item p_item)
	{
		// Compares references against the active and passive slots only; skills are not searched.
		for (int i = 0; i < activeItems.Length; i++)
		{
			if (p_item == activeItems[i])
			{
				return true;
			}
		}
		for (int i = 0; i < passiveItems.Length; i++)
		{
			if (p_item == passiveItems[i])
			{
				return true;
			}
		}
		return false;
	}

	//----------------------------
	public WeakActiveItem AssignSkill(ItemActiveSkill p_skill)
	{
		int index = -1;
		// Finds the first stored skill entry of p_skill's class, replaces it with a fresh entry of
		// the hero's skill class at that index, copies p_skill's charges into it and returns the
		// new entry.
		for (int i = 0; i < hero._skillItems.Length; i++)
		{
			if (hero._skillItems[i].ActiveClass == p_skill.GetItemActiveClass())
			{
				index = i;
				break;
			}
		}

		hero._skillItems[index] = new WeakActiveItem(hero.GetSkillClass(index));
		hero._skillItems[index].Charges = p_skill.GetCharges();

		return hero._skillItems[index];
	}

	//----------------------------
	public static string GetSpriteName(HeroDatabase.eHeroesClasses p_class, eAnimationFrames p_frame = eAnimationFrames.Idle1)
	{
		// Joins the class enum name with the frame suffix, so a class value named X with the
		// Walking frame yields "XWalking".
		return p_class.ToString() + animFramesNames[(int)p_frame];
	}

}
