/*
 * Holds the table of active item definitions, one for each eItemActiveClasses value, which Load
 * fills from an EncryptedBinaryReader and GetActive reads back. The prefix of each enum name sets
 * the entry's category. That category decides which ItemBase subclass Load builds, which extra
 * fields it reads, and which text field GetActiveName casts to. Load must run before GetActive,
 * GetElement or the name lookups, because the table stays null until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class ItemActiveDatabase
{
	/// <summary>
	/// Scans every class from 0 to COUNT - 1, so the result keeps the declaration order.
	/// </summary>
	public static List<eItemActiveClasses> GetClassesOfType(eItemActiveTypes a_EnumToCheck)
	{
		List<eItemActiveClasses> _List = new List<eItemActiveClasses>();
		for(int i=0; i<(int)eItemActiveClasses.COUNT; ++i)
		{
			eItemActiveClasses _Check = (eItemActiveClasses)i;
			if(GetActiveType(_Check) == a_EnumToCheck)
			{
				_List.Add(_Check);
			}
		}
		return _List;
	}
	
	public static eItemActiveTypes GetActiveType(eItemActiveClasses a_EnumToConvert)
	{
		// Only the text before the first underscore is checked, so Skill_Alchemist_1_RedPotion
		// gives "Skill". A prefix that matches none of the checks falls back to Weapon, the same
		// result Weapon itself gives.
		string _String = a_EnumToConvert.ToString().Split('_')[0];
		if(_String.StartsWith("Spell"))
		{
			return eItemActiveTypes.Spell;
		}
		if(_String.StartsWith("Prayer"))
		{
			return eItemActiveTypes.Prayer;
		}
		if(_String.StartsWith("Unique"))
		{
			return eItemActiveTypes.Unique;
		}
		if(_String.StartsWith("Skill"))
		{
			return eItemActiveTypes.Skill;
		}
		if(_String.StartsWith("Weapon"))
		{
			return eItemActiveTypes.Weapon;
		}
		return eItemActiveTypes.Weapon;
	}
	
	public static eElements GetElement(eItemActiveClasses a_Enum)
	{
		// The cast throws InvalidCastException for any class whose stored item is not an
		// ElementalItem; Load builds spells as ElementalItem.
		ElementalItem _cItemActive = (ElementalItem)GetActive(a_Enum);
		return _cItemActive.Element;
	}

	public static string GetActiveName(eItemActiveClasses a_EnumToConvert)
	{
		string _OutputString = string.Empty;
		// An out-of-range value, COUNT included, leaves the result empty.
		if((int)a_EnumToConvert >= 0 && (int)a_EnumToConvert < (int)eItemActiveClasses.COUNT)
		{
			ItemBase _cItemActive = GetActive(a_EnumToConvert);
			switch(GetActiveType(a_EnumToConvert))
			{
				case eItemActiveTypes.Weapon:
				{
					_OutputString = Extensions.GeneralExtensions.GetFirst<string>(((ItemWithDescriptions)_cItemActive).Notes);
				}
				break;
				case eItemActiveTypes.Spell:
				{
					_OutputString = ((ElementalItem)_cItemActive).Text;
				}
				break;
				case eItemActiveTypes.Prayer:
				{
					_OutputString = ((EffectItem)_cItemActive).Text;
				}
				break;
				case eItemActiveTypes.Unique:
				{
					_OutputString = ((ElementalDamageItem)_cItemActive).Text;
				}
				break;
				case eItemActiveTypes.Skill:
				{
					_OutputString = ((DamageItem)_cItemActive).Text;
				}
				break;
			}
		}
		// A "*" anywhere in the text removes the first two characters, for example "* Blaze"
		// becomes "Blaze".
		if(_OutputString.Contains("*"))
		{
			_OutputString = _OutputString.Substring(2);
		}
		return _OutputString;
	}
	
	public static string GetDisplayName(eItemActiveClasses a_EnumToConvert)
	{
		string _OutputString = GetActiveName(a_EnumToConvert);
		
		_OutputString = Extensions.GeneralExtensions.TrimBeforeFirst(_OutputString, " ");
		if(_OutputString.Contains(Globals.pCHAR_PARAGRAPH.ToString()))
		{
			_OutputString = Extensions.GeneralExtensions.TrimAfterFirst(_OutputString, Globals.pCHAR_PARAGRAPH.ToString());
		}
		
		return _OutputString;
	}

	/// <summary>
	/// Declaration order is both the record order in the data that Load reads and the index into
	/// s_ItemActives. Inserting or reordering values therefore shifts every later entry out of line
	/// with the file. The part before the first underscore sets the category through GetActiveType,
	/// and COUNT must stay last.
	/// </summary>
	public enum eItemActiveClasses
	{
		Weapon_Axe,
		Weapon_Bow,
		Weapon_Claw,
		Weapon_Crossbow,
		Weapon_Mace,
		Weapon_Spear,
		Weapon_Shield,
		Weapon_Sword,
		
		Spell_Blaze,
		Spell_SummonZombie,
		Spell_AcidRain,
		Spell_Pestilence,
		Spell_BloodDagger,
		Spell_Fireball,
		Spell_MetalSpikes,
		Spell_Icicle,
		Spell_IceStrike,
		Spell_Landslide,
		Spell_Lightning,
		Spell_Thunderbolt,
		
		Prayer_Redemption,
		Prayer_Shelter,
		Prayer_Devotion,
		Prayer_Palladium,
		Prayer_Favour,
		Prayer_Mercy,
		Prayer_Abatement,
		Prayer_Vita,
		
		Unique_Bone,
		Unique_BoneSword,
		Unique_BreakStunned,
		Unique_CatPaw,
		Unique_FireCrossbow,
		Unique_BlueBalls,
		Unique_RandoomClaw,
		Unique_Fist,
		Unique_GoldenRing,
		Unique_ManaDrum,
		Unique_TentacleWhip,
		Unique_SkullMace,
		Unique_Necronomicon,
		Unique_Mortar,
		Unique_DeathScythe,
		Unique_BishopStaff,
		Unique_Falchion,
		Unique_MoonHarp,
		Unique_Portrait,
		Unique_MegaClub,
		Unique_RataTooth,
		Unique_LesovikKnife,
		Unique_Pitchfork,
		Unique_WaterCrossbow,
		Unique_TerraStaff,
		Unique_ShroomSword,
		Unique_ZombieHand,
		Unique_Taser,
		
		Skill_Alchemist_1_RedPotion,
		Skill_Alchemist_2_GreenPotion,
		Skill_Adventurer_1_Heal,
		Skill_Adventurer_2_Spell,
		Skill_Aeromancer_1_Storm,
		Skill_Aeromancer_2_Rain,
		Skill_Rogue_1_Backstab,
		Skill_Rogue_2_Cloak,
		Skill_Barbarian_1_Rage,
		Skill_Barbarian_2_Rampage,
		Skill_Bard_1_GreenSong,
		Skill_Bard_2_PinkSong,
		Skill_Brewmaster_1_Oktoberfest,
		Skill_Brewmaster_2_Barrel,
		Skill_Assassin_1_HiddenDagger,
		Skill_Assassin_2_SmokeBomb,
		Skill_DwarfWarrior_1_Bulwark,
		Skill_DwarfWarrior_2_ArmorTraining,
		Skill_Enchantress_1_Protection,
		Skill_Enchantress_2_Dispel,
		Skill_Gadgeteer_1_Reinforce,
		Skill_Gadgeteer_2_Invention,
		Skill_Halfling_1_MultiArrow,
		Skill_Halfling_2_BowTraining,
		Skill_Herbalist_1_Medicate,
		Skill_Herbalist_2_Peace,
		Skill_Huntsman_1_Tranquilize,
		Skill_Huntsman_2_Poisonbolt,
		Skill_Paladin_1_Holyrage,
		Skill_Paladin_2_Smite,
		Skill_Geomancer_1_Rockdrop,
		Skill_Geomancer_2_Multirock,
		Skill_Hammerphant_1_Hammertime,
		Skill_Hammerphant_2_Megaquake,
		Skill_Lich_1_Darkbeam,
		Skill_Lich_2_Redgate,
		Skill_Skyguardian_1_Trickycut,
		Skill_Skyguardian_2_Bladedance,
		Skill_Undying_1_Resurrection,
		Skill_Undying_2_PinkShield,
		Skill_Wolfrider_1_Wolfbite,
		Skill_Wolfrider_2_Wolfcharge,
		Skill_Warmage_1_BlueFlame,
		Skill_Warmage_2_MagicWeapon,
		Skill_Psionic_1_Confusion,
		Skill_Psionic_2_GreatConfusion,
		Skill_Pirate_1_Cannonball,
		Skill_Pirate_2_Parrot,
		Skill_Plaguebringer_1_Miasma,
		Skill_Plaguebringer_2_Infection,
		Skill_Priest_1_Blessing,
		Skill_Priest_2_Miracle,
		Skill_Shadowmancer_1_Dexter,
		Skill_Shadowmancer_2_Conceal,
		Skill_Shapeshifter_1_RandomOne,
		Skill_Shapeshifter_2_RandomTwo,
		Skill_Warrioress_1_Warchant,
		Skill_Warrioress_2_Pierce,
		Skill_Witch_1_Curse,
		Skill_Witch_2_Hex,
		
		COUNT
	}
	
	/// <summary>
	/// Null until Load runs; after that it has exactly COUNT entries, indexed by enum value.
	/// </summary>
	private static List<ItemBase> s_ItemActives = null;

	public static ItemBase GetActive(eItemActiveClasses a_EnumToCheck)
	{
		return s_ItemActives[(int)a_EnumToCheck];
	}
	
	public static void Load(EncryptedBinaryReader a_Reader)
	{
		// Pre-filling with nulls makes the list COUNT long, so each entry can be assigned by index
		// at the end of the loop.
		s_ItemActives = new List<ItemBase>();
		for(int i=0; i<(int)eItemActiveClasses.COUNT; ++i)
		{
			s_ItemActives.Add(null);
		}
		
		for(int i=0; i<(int)eItemActiveClasses.COUNT; ++i)
		{
			eItemActiveClasses _Class = (eItemActiveClasses)i;
			
			// Each record starts with a string that is read but not stored. Rarity, price and four
			// durability values follow, and every category has them.
			string _Check = a_Reader.ReadString();
			
			DamageCategory _Rarity 		= a_Reader.ReadEnum<DamageCategory>();
			int		_Price	 		= a_Reader.ReadInt();
			int[] _Durabilities	= new int[]{a_Reader.ReadInt(), a_Reader.ReadInt(), a_Reader.ReadInt(), a_Reader.ReadInt()};
			
			ItemBase _cItemActive = null;
			// The category fixes which extra fields follow. Spell reads an element and then
			// effects, Prayer reads only effects, Unique reads a damage type, an element and
			// effects, Skill reads a damage type, an int amount and effects, and Weapon reads
			// nothing. GetActiveType always returns one of these five, so _cItemActive is set
			// before the shared fields below.
			switch(GetActiveType(_Class))
			{
				case eItemActiveTypes.Weapon:
				{
					ItemWithDescriptions _cItemActiveAttack = new ItemWithDescriptions(_Class);
					_cItemActive = _cItemActiveAttack;
				}
				break;
				case eItemActiveTypes.Spell:
				{
					ElementalItem _cItemActiveSpell = new ElementalItem(_Class);
					_cItemActive = _cItemActiveSpell;
					_cItemActiveSpell.Element 	= a_Reader.ReadEnum<eElements>();
					_cItemActiveSpell.ReadEffects(a_Reader);
				}
				break;
				case eItemActiveTypes.Prayer:
				{
					EffectItem _cItemActivePrayer = new EffectItem(_Class);
					_cItemActive = _cItemActivePrayer;
					_cItemActivePrayer.ReadEffects(a_Reader);
				}
				break;
				case eItemActiveTypes.Unique:
				{
					ElementalDamageItem _cItemActiveUnique = new ElementalDamageItem(_Class);
					_cItemActive = _cItemActiveUnique;
					_cItemActiveUnique.DamageType 	= a_Reader.ReadEnum<eDamageTypes>();
					_cItemActiveUnique.Element 		= a_Reader.ReadEnum<eElements>();
					_cItemActiveUnique.ReadEffects(a_Reader);
				}
				break;
				case eItemActiveTypes.Skill:
				{
					DamageItem _cItemActiveSkill = new DamageItem(_Class);
					_cItemActive = _cItemActiveSkill;
					_cItemActiveSkill.DamageType 		= a_Reader.ReadEnum<eDamageTypes>();
					_cItemActiveSkill.Amount = a_Reader.ReadInt();
					_cItemActiveSkill.ReadEffects(a_Reader);
				}
				break;
			}
			
			_cItemActive.Slot 				= _Rarity;
			_cItemActive.Price 				= _Price;
			_cItemActive.SetBonuses(_Durabilities);
			// Four strings follow, and Globals.ParseEnum parses them in order into an impact type,
			// a sound, a projectile type and a second sound.
			_cItemActive.Model 	= new EffectProfile(
				Globals.ParseEnum<EffectTypes.eEffectTypesImpact>	(a_Reader.ReadString()),
				Globals.ParseEnum<EffectTypes.eEffectSounds>		(a_Reader.ReadString()),
				Globals.ParseEnum<EffectTypes.eEffectTypesProjectile>	(a_Reader.ReadString()),
				Globals.ParseEnum<EffectTypes.eEffectSounds>			(a_Reader.ReadString()),
				-1.0f);
			
			// Weapons read a set of localized strings into Notes, and GetActiveName takes the
			// first of them. Other categories read one localized string into Text. Every record
			// ends with one more localized string, read into Description2.
			if(GetActiveType(_Class) == eItemActiveTypes.Weapon)
			{
				((ItemWithDescriptions)_cItemActive).Notes = SaveManager.ReadLocalizedStrings(a_Reader);
			}
			else
			{
				((EffectItemBase)_cItemActive).Text = SaveManager.ReadLocalizedString(a_Reader);
			}
			
			_cItemActive.Description2 = SaveManager.ReadLocalizedString(a_Reader);
			
			s_ItemActives[(int)_Class] = _cItemActive;
		}
	}
}
