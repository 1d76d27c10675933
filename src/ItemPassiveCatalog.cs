using System.Collections.Generic;

/// <summary>
/// Maps each eItemPassiveClasses value to its loaded data; the passive twin of ItemActiveDatabase.
/// Load must run before any lookup.
/// </summary>
public static class ItemPassiveCatalog
{
	/// <summary>
	/// Records are stored in this order in Data11; each type's classes stay together, because
	/// random picks draw between the first and the last class of a type.
	/// </summary>
	public enum eItemPassiveClasses
	{
		Body_Robe,
		Body_Leather,
		Body_Breastplate,
		Body_Tunic,
		Body_Chainmail,
		Body_Cloak,
		Body_Vestment,

		Head_Cap,
		Head_Hat,
		Head_Helmet,
		Head_Hood,
		Head_Circlet,
		Head_Mask,
		Head_Crown,

		Trinket_Ring,
		Trinket_Amulet,
		Trinket_Charm,
		Trinket_Talisman,
		Trinket_Idol,
		Trinket_Medal,
		Trinket_Relic,

		COUNT
	}

	private static List<PassiveItemData> s_ItemPassives = null;

	public static PassiveItemData GetPassive(eItemPassiveClasses a_EnumToCheck)
	{
		return s_ItemPassives[(int)a_EnumToCheck];
	}

	/// <summary>
	/// The type comes from the text before the first underscore, as for active classes.
	/// </summary>
	public static eItemPassiveTypes GetPassiveType(eItemPassiveClasses a_EnumToConvert)
	{
		string _String = a_EnumToConvert.ToString().Split('_')[0];
		if(_String == "Body")
		{
			return eItemPassiveTypes.Body;
		}
		if(_String == "Head")
		{
			return eItemPassiveTypes.Head;
		}
		if(_String == "Trinket")
		{
			return eItemPassiveTypes.Trinket;
		}
		return eItemPassiveTypes.None;
	}

	public static bool IsUnique(eItemPassiveClasses a_EnumToCheck)
	{
		return GetPassive(a_EnumToCheck).unique;
	}

	/// <summary>
	/// Records in enum order: check string, texts, description, the two bonus values, five
	/// attribute bonuses, five element bonuses in percent, the status bonuses, the unique flag.
	/// </summary>
	public static void Load(EncryptedBinaryReader a_Reader)
	{
		s_ItemPassives = new List<PassiveItemData>();
		for(int i=0; i<(int)eItemPassiveClasses.COUNT; ++i)
		{
			a_Reader.ReadString();

			PassiveItemData _Data = new PassiveItemData();
			_Data.Texts = SaveManager.ReadLocalizedStrings(a_Reader);
			_Data.description = SaveManager.ReadLocalizedString(a_Reader);
			_Data.bonusAttribute = a_Reader.ReadInt();
			_Data.negativeAttribute = a_Reader.ReadInt();
			for(int a=0; a<_Data.attributeBonuses.Length; ++a)
			{
				_Data.attributeBonuses[a] = a_Reader.ReadInt();
			}
			for(int e=0; e<_Data.elementBonuses.Length; ++e)
			{
				_Data.elementBonuses[e] = Globals.PercentToClampedFloat(a_Reader.ReadInt());
			}
			for(int count = a_Reader.ReadInt(), s = 0; s < count; ++s)
			{
				_Data.statusBonuses.Add(new StatusEffectEntry(a_Reader.ReadEnum<eStatusEffects>(), a_Reader.ReadInt()));
			}
			_Data.unique = a_Reader.ReadBool();

			s_ItemPassives.Add(_Data);
		}
	}
}
