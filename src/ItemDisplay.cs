using UnityEngine;
using Extensions;

/// <summary>
/// The details panel of one item: its name, its description or flavour text, and its price where
/// the mode shows it.
/// </summary>
public class ItemDisplay : MonoBehaviour
{
	public enum eDisplayModes
	{
		eComplete,
		eBattle,
		eInventoryDescription,
		eInventoryValues
	}

	/// <summary>Name colour of unique items.</summary>
	public static readonly Color UniqueColor = new Color(1f, 0.8f, 0.2f);

	public tk2dTextMesh			v_Name = null;
	public tk2dTextMesh			v_Description = null;
	public tk2dTextMesh			v_Price = null;

	public void ShowItem(Item item, CharacterHero hero, eDisplayModes mode)
	{
		this.Activate();

		v_Name.color = item.IsUnique() ? UniqueColor : Color.white;
		v_Name.SetText(item.GetName());

		switch(mode)
		{
			case eDisplayModes.eInventoryDescription:
				v_Description.SetText(item.GetFlavorText());
				break;
			case eDisplayModes.eComplete:
				v_Description.SetText(item.GetDescription(true));
				break;
			default:
				v_Description.SetText(item.GetDescription(false));
				break;
		}

		// Only the shop and the tavern show what an item is worth.
		if(v_Price != null)
		{
			v_Price.SetText(mode == eDisplayModes.eComplete ? Globals.GetLocaleNumber(item.GetPrice()) : string.Empty);
		}
	}
}
