/*
 * Player item action: a non-null SourceItem makes the base report Player.
 */
using UnityEngine;
using System.Resources;

public class ItemCombatAction : CombatActionBase {

	public ItemCombatAction(ItemActive itemActive)
	{
		this.SourceItem = itemActive;
	}
}
