using System.Collections.Generic;

/// <summary>
/// The catalog data of one passive item class (Data11). Unique passives take their
/// bonuses from here; the others from their dungeon records.
/// </summary>
public class PassiveItemData
{
	public List<string> Texts;
	public string description;
	public int bonusAttribute;
	public int negativeAttribute;
	public bool unique;
	/// <summary>Indexed by eHeroAttributes.</summary>
	public int[] attributeBonuses = new int[5];
	/// <summary>Indexed by eElements, as fractions.</summary>
	public float[] elementBonuses = new float[5];
	public List<StatusEffectEntry> statusBonuses = new List<StatusEffectEntry>();

	public int GetAttributeBonus(eHeroAttributes a_Attribute)
	{
		return attributeBonuses[(int)a_Attribute];
	}

	public float GetElementBonus(eElements a_Element)
	{
		return elementBonuses[(int)a_Element];
	}

	public float GetStatusBonus(eStatusEffects a_Status)
	{
		float _Sum = 0f;
		for(int i=0; i<statusBonuses.Count; ++i)
		{
			if(statusBonuses[i].Effect == a_Status)
			{
				_Sum += statusBonuses[i].Seconds;
			}
		}
		return _Sum;
	}
}
