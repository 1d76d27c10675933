/*
 * Item action whose success path puts ten fixed statuses into AppliedStatuses, which ApplyResults
 * then removes from the target.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Resources;

public class InflictAllStatusAction : CombatActionBase {

	public InflictAllStatusAction(ItemActive itemActive)
	{
		this.SourceItem = itemActive;
	}

	/// <summary>
	/// Item modifiers, resistances and status messages are all skipped here.
	/// </summary>
	protected override void ApplyStatusEffects(Character targetCharacter, EffectResult outcomeTarget, List<StatusEffectEntry> fatigueEffects)
	{
		AddAllStatusEffects(outcomeTarget);
	}
}
