/*
 * Prayer items: Prayer_Redemption gets an InflictAllStatusItemAction, every other prayer class an
 * ItemCombatAction, and modifiers come from the prayer data's Effects2.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemActivePrayer : ItemActive
{	
	protected override void CreateBehaviour()
	{
		switch(Data.ActiveClass)
		{
			case ItemActiveDatabase.eItemActiveClasses.Prayer_Redemption:
			Behaviour = new InflictAllStatusItemAction(this);
			break;
			
			default:
			Behaviour = new ItemCombatAction(this);
			break;
		}
	}
	
	public override List<StatusEffectEntry> GetModifiers()
	{
		return Data.GetPrayerData().Effects2;
	}
}
