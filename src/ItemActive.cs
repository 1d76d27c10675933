/*
 * Builds the runtime side of an active item from its ActiveItem data. Initialize caches the data
 * and its ItemBase stats, lets the subclass create its combat behaviour, then picks and shows
 * layered sprite frames and, for non-Skill items, fills the element and status-effect indicator
 * text. Frame choices are rolled only while Data.parameters[0] is negative and are written back,
 * so later initializations reuse them. The other members read Data and Stats to answer type
 * questions and to derive names, descriptions, range text, animation, damage and price;
 * CalculateDamage and GetPrice both build on GetBaseDamage and the four stat-bonus getters.
 */
using System.Collections.Generic;
using UnityEngine;
using Extensions;

public abstract class ItemActive : Item
{
	/// <summary>
	/// Member names matter: Initialize puts GraphicalLevel.ToString() into sprite names, so
	/// renaming a member changes which sprites are looked up; Weak also triggers the price
	/// discount.
	/// </summary>
	public enum eItemActiveGraphicalLevels
	{
		Weak = 0,
		Medium = 1,
		Strong = 2
	}

	/// <summary>
	/// Found under the child IndicatorMagical for non-Skill items; shows a magic sprite on magical
	/// weapons, is deactivated otherwise, and is flipped by SetHighlighted.
	/// </summary>
	public tk2dSprite MagicIndicator;

	/// <summary>
	/// Data is the persistent item record, Stats its ItemBase from Data.GetData(), and Behaviour
	/// whatever the subclass builds in CreateBehaviour.
	/// </summary>
	protected ActiveItem Data;
	protected ItemBase Stats;
	protected CombatActionBase Behaviour;
	
	public abstract List<StatusEffectEntry> GetModifiers();
	
	/// <summary>
	/// Initialize calls this after Data and Stats are set, so overrides can read Data to choose the
	/// behaviour.
	/// </summary>
	protected abstract void CreateBehaviour();

	public override void Initialize(Item2 _itemData)
	{
		activeItem = this;
		Data = _itemData.activeItem;
		Stats = Data.GetData();
		Behaviour = null;

		// Layers come from children Sprite1 to Sprite3; a missing child leaves a null slot.
		shadowSprites = new tk2dSprite[3];
		for(int i = 0; i < 3; i++)
		{
			Transform _t = transform.FindChild("Sprite"+(i+1));
			if(_t != null)
			{
				shadowSprites[i] = _t.GetComponent<tk2dSprite>();
			}
			else{
				shadowSprites[i] = null;
			}
		}

		CreateBehaviour();

		// Play Available Item Graphical Level SPRITE FRAMES
		string prefix = string.Empty;
		// Class name without the Weapon_ prefix, e.g. Weapon_Shield becomes Shield; also the third
		// layer's sprite name for non-weapons.
		string quality = Data.ActiveClass.ToString().Replace("Weapon_", string.Empty);
		
		int graphicalLevel = 0;
		
		// graphicalLevel is how many layers are rolled and shown: 3 for weapons, 2 for spells and
		// prayers, 0 for uniques and skills; any other type keeps an empty prefix and 0.
		switch(GetActiveType())
		{
			case eItemActiveTypes.Weapon:
			prefix += quality;
			graphicalLevel = 3;
			break;
			
			case eItemActiveTypes.Spell:
			prefix += "Spell";
			graphicalLevel = 2;
			break;
			
			case eItemActiveTypes.Prayer:
			prefix += "Prayer";
			graphicalLevel = 2;
			break;
		
			case eItemActiveTypes.Unique:
			prefix += quality;
			graphicalLevel = 0;
			break;

			case eItemActiveTypes.Skill:
			prefix += quality;
			graphicalLevel = 0;
			break;
		}
		
		string prefixName = prefix + "_";
		
		// Uniques and skills leave the grade out. Example: a Weapon-type Weapon_Shield at Medium
		// grade gives Shield_Medium_, so layer 1 uses animation Shield_Medium_1_.
		if(GetActiveType() != eItemActiveTypes.Unique && GetActiveType() != eItemActiveTypes.Skill)
		{
			prefixName += Data.GraphicalLevel.ToString() + "_";
		}

		// A negative first parameter means no frames are chosen yet; each shown layer gets a
		// random frame from 1 to its frame count, stored in Data.parameters so later
		// initializations keep the same look.
		if(Data.parameters[0] < 0)
		{
			for(int j = 0; j < graphicalLevel; j++)
			{
				string animName = prefixName + (j+1)+"_";

				int framesCount = shadowSprites[j].GetFrameCount(animName);
				Data.parameters[j] = RandomUtil.RandomIntInclusive(1, framesCount);
			}
		}

		for(int j = 0; j < 2; j++)
		{
			if(shadowSprites[j] != null)
			{
				GeneralExtensions.Deactivate(shadowSprites[j]);
			}
		}

		// Shows the first graphicalLevel layers and picks each frame by name, e.g. stored
		// parameter 2 on layer 1 gives Shield_Medium_1_2.
		for(int i = 0; i < graphicalLevel; i++)
		{
			GeneralExtensions.Activate(shadowSprites[i]);
			string animName = prefixName + (i+1)+"_";

			shadowSprites[i].spriteId = shadowSprites[i].GetSpriteIdByName(animName + Data.parameters[i]);
		}
		
		// Non-weapon types replace the third layer with the sprite named after quality; weapons
		// keep the frame set above.
		switch(GetActiveType())
		{
			case eItemActiveTypes.Spell:
			case eItemActiveTypes.Prayer:
			case eItemActiveTypes.Unique:
			case eItemActiveTypes.Skill:
				shadowSprites[2].spriteId = shadowSprites[2].GetSpriteIdByName(quality);
				break;
		}

		if(!IsUsable())
		{
			MagicIndicator = transform.FindChild("IndicatorMagical").GetComponent<tk2dSprite>();
			nameText = transform.FindChild("IndicatorIcons").GetComponent<tk2dTextMesh>();

			if(IsWeapon() && GetDamageType() == eDamageTypes.Magical)
			{
				MagicIndicator.SetSprite(quality+"_Magic");
			}
			else
			{
				GeneralExtensions.Deactivate(MagicIndicator);
			}

			nameText.text = string.Empty;
			List<char> IndicatorTokens_TOP = new List<char>();
			if(GetElement() != eElements.Neutral)
			{
				// A non-Neutral element becomes the first indicator character; each status effect
				// other than None adds one more.
				IndicatorTokens_TOP.Add(AccentTable.GetUpperAAccent(GetElement()));
			}

			List<StatusEffectEntry> gearElements = GetModifiers();
			foreach(StatusEffectEntry gearElement in gearElements)
			{		
				if(gearElement.Effect != eStatusEffects.None)
				{
					IndicatorTokens_TOP.Add(AccentTable.GetUpperIToThornAccent(gearElement.Effect));
				}
			}
				
			// A newline follows each of the last three tokens: with five tokens, i = 2, 3 and 4
			// satisfy 5 < i + 4; with three or fewer, every token gets one.
			for(int i = 0; i < IndicatorTokens_TOP.Count; i++)
			{
				nameText.text += IndicatorTokens_TOP[i];
				if(IndicatorTokens_TOP.Count < i+4)
				nameText.text += "\n";
			}
			nameText.Commit();
		}		
	}

	//_ Data
	public override Item2 GetData()
	{
		return Data;
	}

	public ActiveItem GetActiveData()
	{
		return Data;
	}

	public CombatActionBase GetBehaviour()
	{
		return Behaviour;
	}

	public DamageCategory GetRange()
	{
		return Stats.Slot;
	}

	public eElements GetElement()
	{
		return Data.GetElement();
	}

	public bool IsSpell()
	{
		return GetActiveType() == eItemActiveTypes.Spell;
	}
	
	public bool IsPrayer()
	{
		return GetActiveType() == eItemActiveTypes.Prayer;
	}

	public bool IsSpellOrPrayer()
	{
		eItemActiveTypes type = GetActiveType();
		return type == eItemActiveTypes.Spell 
			|| type == eItemActiveTypes.Prayer;
	}

	public bool IsWeapon()
	{
		return GetActiveType() == eItemActiveTypes.Weapon;
	}
	
	public override bool IsUsable()
	{
		return GetActiveType() == eItemActiveTypes.Skill;
	}
	
	public override bool IsUnique()
	{
		return GetActiveType() == eItemActiveTypes.Unique;
	}

	public bool IsShield()
	{
		return Data.ActiveClass == ItemActiveDatabase.eItemActiveClasses.Weapon_Shield;
	}

	public bool IsWeaponOrUnique()
	{
		return IsWeapon() || IsUnique();
	}

	public override eItemTypes GetItemType()
	{
		return eItemTypes.Active;
	}

	public ItemActiveDatabase.eItemActiveClasses GetItemActiveClass()
	{
		return Data.ActiveClass;
	}

	public eItemActiveTypes GetActiveType()
	{
		return Data.GetActiveType();
	}

	public bool HasRangeFlag()
	{
		return GameSession.IsRegularEncounter(Stats.Slot);
	}

	public eDamageTypes GetDamageType()
	{
		return Data.GetDamageType();
	}
	
	public EffectProfile GetSpecialData()
	{
		return Stats.Model;
	}
	
	/// <summary>
	/// Each stat bonus is the ItemBase value plus the matching SecondaryDungeon factor, or plus 0
	/// with no secondary dungeon.
	/// </summary>
	public float GetStrengthBonus()
	{
		return Stats.AttackBonus + (Data.SecondaryDungeon != null ? Data.SecondaryDungeon.FireFactor : 0f);
	}
	
	public float GetDexterityBonus()
	{
		return Stats.DefenseBonus + (Data.SecondaryDungeon != null ? Data.SecondaryDungeon.WaterFactor : 0f);
	}

	public float GetIntelligenceBonus()
	{
		return Stats.SpeedBonus + (Data.SecondaryDungeon != null ? Data.SecondaryDungeon.EarthFactor : 0f);
	}

	public float GetFaithBonus()
	{
		return Stats.LuckBonus + (Data.SecondaryDungeon != null ? Data.SecondaryDungeon.AirFactor : 0f);
	}
	
	/// <summary>
	/// Example: power 2 with price 10 and rank 5 gives 30; a negative result is clamped to 0.
	/// </summary>
	public int GetBaseDamage()
	{
		int finalValue = Globals.RoundToInt(Data.value
			                                  * (Data.GetData().Price + (Data.PrimaryDungeon != null ? Data.PrimaryDungeon.Rank : 0f)));
		
		finalValue = Globals.ClampNonNegative(finalValue);
		
		return finalValue;
	}

	public int CalculateDamage(CharacterHero _hero)
	{
		// Recalculates first so the resistance values weighted below are current.
		_hero.RecalculateStats();

		// The int cast truncates toward zero, e.g. 0.5 * 10 + 0.25 * 3 = 5.75 gives 5; negatives
		// are clamped to 0 before base damage is added.
		int secondaryValue = (int)(GetStrengthBonus() * _hero.ResistanceFirst
		                         + GetDexterityBonus() * _hero.ResistanceSecond
		                         + GetIntelligenceBonus() * _hero.ResistanceThird
		                         + GetFaithBonus() * _hero.ResistanceFourth);
		
		Globals.ClampNonNegative(ref secondaryValue);

		int valueToProtect = GetBaseDamage() + secondaryValue;

		return valueToProtect;
	}
	
	/// <summary>
	/// Spells and prayers use the database display name of their class; weapons pass their text
	/// through JoinWithGenderEnding with an empty first part; others return the text as is.
	/// </summary>
	public override string GetName()
	{
		if(IsSpellOrPrayer())
		{
			return ItemActiveDatabase.GetDisplayName(GetItemActiveClass());
		}

		if(IsWeapon())
		{
			return GermanGrammar.JoinWithGenderEnding(string.Empty, Data.GetText(false));
		}
		
		return Data.GetText(false);
	}

	/// <summary>
	/// Uniques reuse the name; spells and prayers read primary label, secondary label, text; others
	/// read primary label, text, secondary label. Both dungeons are read without a null check, so
	/// non-unique items need both set.
	/// </summary>
	public override string GetDescription(bool longVersion = false)
	{
		if(IsUnique())
		{
			return GetName();
		}

		if(IsSpellOrPrayer())
		{
			return GermanGrammar.JoinWithGenderEnding(Data.PrimaryDungeon.Label, Data.SecondaryDungeon.Label) + " " + Data.GetText(false);
		}
			
		return GermanGrammar.JoinWithGenderEnding(Data.PrimaryDungeon.Label, Data.GetText(false)) + " " + Data.SecondaryDungeon.Label;
	}

	/// <summary>
	/// Enemy ranges map to literal codes, All and ally ranges to formatted localized text, anything
	/// else to an empty string.
	/// </summary>
	public string GetRangeText()
	{
		switch(GetRange())
		{
			case DamageCategory.Self:
			return "1";

			case DamageCategory.Single:
			return "1+2";
			
			case DamageCategory.Segment:
			return "1-2";
			
			case DamageCategory.Column:
			return "1-3";
			
			case DamageCategory.Row:
			return "2-3";
			
			case DamageCategory.All:
			return GeneralExtensions.FormatValue(this, TextKey.ItemDisplay_Range_All);
			
			case DamageCategory.Ally_Self:
			return GeneralExtensions.FormatValue(this, TextKey.ItemDisplay_Range_Self);
			
			case DamageCategory.Ally_Single:
			return GeneralExtensions.FormatValue(this, TextKey.ItemDisplay_Range_Single);
			
			case DamageCategory.Ally_Group:
			return GeneralExtensions.FormatValue(this, TextKey.ItemDisplay_Range_Party);
		}
		return string.Empty;
	}

	public override string GetFlavorText()
	{
		return Stats.Description2;
	}

	/// <summary>
	/// Non-spell, non-prayer items attack melee when the slot is Self and ranged otherwise.
	/// </summary>
	public Character.eAnimationFrames GetHeroAnimation()
	{
		switch(Data.GetActiveType())
		{
			case eItemActiveTypes.Spell:
			return Character.eAnimationFrames.Magic;
			
			case eItemActiveTypes.Prayer:
			return Character.eAnimationFrames.Pray;
			
			default:
			return Stats.Slot == DamageCategory.Self ? Character.eAnimationFrames.AttackMelee : Character.eAnimationFrames.AttackRanged;
		}
	}
	
	public override void SetHighlighted(bool flipped)
	{
		if(IsSpellOrPrayer())
		{
			flipped = false;
		}
		
		for (int i = 0; i < shadowSprites.Length; i++)
		{
			if(shadowSprites[i] != null)
			{
				shadowSprites[i].FlipX(flipped);
			}
		}
		
		MagicIndicator.FlipX(flipped);
	}

	public virtual void OnActivate()
	{
	}

	/// <summary>
	/// Only class Weapon_Shield returns non-zero: base damage times CritMultiplier when the damage
	/// type matches this item's, SpreadChance otherwise, rounded up, so 10.5 gives 11.
	/// </summary>
	public int GetShieldDamage(eDamageTypes _damageType)
	{
		if(Data.ActiveClass == ItemActiveDatabase.eItemActiveClasses.Weapon_Shield)
		{
			float v = GameBalance.CritMultiplier;
			
			if(GetDamageType() != _damageType)
			{
				v = GameBalance.SpreadChance;
			}
			
			return Mathf.CeilToInt(v * GetBaseDamage());
		}
		
		return 0;
	}
	
	/// <summary>
	/// Price order matters: shield x5, stat bonuses, range multiplier over both, then flat extras,
	/// the unique multiplier, the weak-grade discount, and a clamp to 1..999999.
	/// </summary>
	public override int GetPrice()
	{
		float DifficultyMod_100 = GameBalance.Identity(Data.value);
		
		// Example: base damage 30 gives 39, and a shield raises that to 195 before bonuses are
		// added.
		int price = Globals.RoundToInt(1.3f * GetBaseDamage());
		
		// Adjust for Shields
		if(IsShield())
		{
			price = Globals.RoundToInt(5f * price);
		}
		
		// Each bonus is scaled and rounded on its own, not as a sum.
		price += Globals.RoundToInt(GetStrengthBonus() * 100f * DifficultyMod_100);
		price += Globals.RoundToInt(GetDexterityBonus() * 100f * DifficultyMod_100);
		price += Globals.RoundToInt(GetIntelligenceBonus() * 100f * DifficultyMod_100);
		price += Globals.RoundToInt(GetFaithBonus() * 100f * DifficultyMod_100);
		
		float rangeFactor = 1f;
		
		switch(GetRange())
		{
			case DamageCategory.Self:
			case DamageCategory.Ally_Self:
			case DamageCategory.Ally_Single:
			rangeFactor = 1f;
			break;
			
			case DamageCategory.Segment:
			case DamageCategory.Row:
			rangeFactor = 1.1f;
			break;
			
			case DamageCategory.Column:
			rangeFactor = 1.15f;
			break;
			
			case DamageCategory.Single:
			rangeFactor = 1.22f;
			break;
			
			case DamageCategory.All:
			case DamageCategory.Ally_Group:
			rangeFactor = 1.3f;
			break;
			
		}
		// Example: price 200 with Column range becomes 230; ranges not listed keep 1.
		price = Globals.RoundToInt(rangeFactor * price);
		
		
		// Additional Damage
		if(GetElement() != eElements.Neutral)
		{
			// These flat extras come after the range factor, so range does not scale them.
			price += Globals.RoundToInt(100 * DifficultyMod_100);
		}
		
		if(IsWeapon() && GetDamageType() == eDamageTypes.Magical)
		{
			price += Globals.RoundToInt(70 * DifficultyMod_100);
		}

		if(IsSpell())
		{
			price += Globals.RoundToInt(80 * DifficultyMod_100);
		}
		
		if(IsPrayer())
		{
			price += Globals.RoundToInt(100 * DifficultyMod_100);
		}

		List<StatusEffectEntry> gearElements = GetModifiers();
		foreach(StatusEffectEntry gearElement in gearElements)
		{
			// Each modifier adds Seconds times 125 times DifficultyMod_100, e.g. 2 seconds with a
			// factor of 1 adds 250.
			price += Globals.RoundToInt(gearElement.Seconds * 100f * DifficultyMod_100 * 1.25f);
		}

		if(IsUnique())
		{
			price = Globals.RoundToInt(GameBalance.UniquePriceFactor * price);
		}

		if(Data.GraphicalLevel == eItemActiveGraphicalLevels.Weak)
		{
			// A weak-grade item sells at 40% of the computed value.
			price = Globals.RoundToInt(0.4f * price);
		}
		
		// The clamp keeps the price at least 1 even after the discount or negative bonuses.
		return Globals.ClampInt(price, 1, 999999);
	}
}
