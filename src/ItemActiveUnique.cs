/*
 * Unique item using the standard combat action, with modifiers taken from its unique data's
 * Effects2.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemActiveUnique : ItemActive
{
    #region ItemInterface
	protected override void CreateBehaviour()
	{
		Behaviour = new ItemCombatAction(this);
	}
	
	public override List<StatusEffectEntry> GetModifiers() {
        return Data.GetUniqueData().Effects2;
	}
	#endregion
}
