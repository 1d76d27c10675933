/*
 * Item action that tries just one status entry, picked at random from the item's modifiers,
 * through the base resistance and hit checks.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Resources;

public class InflictRandomStatusAction : CombatActionBase {

	public InflictRandomStatusAction(ItemActive itemActive)
	{
		this.SourceItem = itemActive;
	}

	protected override void ApplyStatusEffects(Character targetCharacter, EffectResult outcomeTarget, List<StatusEffectEntry> fatigueEffects)
	{
		List<StatusEffectEntry> newStatusInflictions = new List<StatusEffectEntry>();
		// A one-item list makes the base loop run exactly once.
		newStatusInflictions.Add(Extensions.GeneralExtensions.PickRandom<StatusEffectEntry>(fatigueEffects));
		base.ApplyStatusEffects(targetCharacter, outcomeTarget, newStatusInflictions);
	}
}
