/*
 * Item action matching InflictAllStatusAction: on success, ten fixed statuses go into
 * AppliedStatuses for ApplyResults to remove.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Resources;

public class InflictAllStatusItemAction : CombatActionBase {

	public InflictAllStatusItemAction(ItemActive itemActive)
	{
		this.SourceItem = itemActive;
	}

	/// <summary>
	/// Ignores fatigueEffects, so no resistance check, hit roll or message.
	/// </summary>
	protected override void ApplyStatusEffects(Character targetCharacter, EffectResult outcomeTarget, List<StatusEffectEntry> fatigueEffects)
	{
		AddAllStatusEffects(outcomeTarget);
	}
}
