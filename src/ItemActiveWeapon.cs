/*
 * Weapon item that builds its modifier list once at creation and returns that same list from
 * GetModifiers; its behaviour is the standard combat action.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemActiveWeapon : ItemActive
{
    /// <summary>
    /// Holds at most the dungeon status entry; null before CreateBehaviour runs.
    /// </summary>
    protected List<StatusEffectEntry> requiredItems;

    #region ItemInterface
	protected override void CreateBehaviour()
	{
        requiredItems = new List<StatusEffectEntry>();
        // Unique weapons, or weapons without an effect, report an empty modifier list.
        if (!IsUnique() && Data.SecondaryDungeon.Status.HasEffect())
        {
            requiredItems.Add(Data.SecondaryDungeon.Status);
        }
		
		Behaviour = new ItemCombatAction(this);
	}
	
	public override List<StatusEffectEntry> GetModifiers() {
        return requiredItems;
	}
	#endregion
}
