using System.Collections.Generic;
using UnityEngine;
using System.Resources;

/// <summary>
/// Base for one combat action; exactly one of SourceItem (hero item) or SourceEnemy (enemy attack)
/// should be set, since the faction checks assume the other is null or unused.
/// </summary>
public abstract class CombatActionBase
{
	protected ItemActive SourceItem;

	//Only set for enemy attacks.
	protected AttackInfo SourceEnemy;
	/// <summary>
	/// True when the source failed its cursed roll; every target then gets FailBySource for this
	/// whole execution.
	/// </summary>
	protected bool SourceDefeated;

	/////////
	// Private fields
	/////////

	private Character _sourceCharacter;

	public CombatActionBase()
	{
	}
	
	/// <summary>
	/// Every per-target value is clamped to the range -999 to 999, covering heals as well as
	/// damage.
	/// </summary>
	private static readonly int MAXHEALTHACTIONDAMAGE = 999;

	public virtual void OnTargetsChosen(List<Character> targetCharacters)
	{
	}
	
	// Builds the outcome of this action for each of the given targets.
	public EffectBatch Execute(Character sourceCharacter, List<Character> targetCharacters)
	{
		// Stored so GetLastTarget can return it; note it holds the source, not a target.
		_sourceCharacter = sourceCharacter;

		OnTargetsChosen(targetCharacters);

		// The batch takes this action so later stages can read the source through it.
		EffectBatch outcomeToReturn = new EffectBatch(this);
		EffectProfile statusEffectInflictionMode = null;
		List<StatusEffectEntry> fatigueEffects = null;
		// A hero source reads its item, an enemy source its attack; the other field is not
		// touched, so the wrong one being null is fine here.
		switch(sourceCharacter.GetFaction())
		{
			case Character.Faction.Player:
				// Runs before any roll, so the item is activated even if the source is then
				// defeated.
				SourceItem.OnActivate();

				statusEffectInflictionMode = SourceItem.GetSpecialData();
				fatigueEffects = SourceItem.GetModifiers();
				break;
			case Character.Faction.Enemy:
				statusEffectInflictionMode = SourceEnemy.Profile;
				fatigueEffects = SourceEnemy.Effects;

				break;
		}

		// Rolled once per execution, not per target, so all targets share the same source failure.
		SourceDefeated = !sourceCharacter.ConsumeCursedRoll();

		for(int x = 0; x < targetCharacters.Count; x++)
		{
			// Results are added in target order, so Results[x] always matches targetCharacters[x].
			outcomeToReturn.Results.Add(new EffectResult(targetCharacters[x]));

			ProcessSingleTarget(sourceCharacter, targetCharacters[x], outcomeToReturn.Results[x], statusEffectInflictionMode, fatigueEffects);
		}

		// Don't worry about if this is empty or not.
		ApplyResults(outcomeToReturn);
		
		return outcomeToReturn;
	}

	/// <summary>
	/// Processes the single target meaning let's set all the damage
	/// etc for this one outcome object for this character. Later, we call
	/// this multiple times to set up all outcomes.
	/// </summary>
	/// <param name="sourceCharacter">Source character.</param>
	/// <param name="targetCharacter">Target character.</param>
	/// <param name="outcomeTarget">Outcome target.</param>
	private void ProcessSingleTarget(Character sourceCharacter, Character targetCharacter, 
		EffectResult outcomeTarget, 
		EffectProfile statusEffectInflictionModes, 
		List<StatusEffectEntry> fatigueEffects)
	{
		float elementalMultiplier = 1.0f;
		eElementRelations elementalRelationship = eElementRelations.Neutral;
		// Elemental weighting only applies to damaging actions; heals keep a multiplier of 1.
		if(CanSourceAct())
		{
			//Apply elemental modifiers for damage spells
			ApplyElementRelation(targetCharacter, ref elementalMultiplier, ref elementalRelationship);
		}
				
		outcomeTarget.Element = GetElement();
		outcomeTarget.Relation = elementalRelationship;
		outcomeTarget.Modifiers = statusEffectInflictionModes;
		
		if(SourceDefeated)
		{
			outcomeTarget.Outcome = EffectResult.eOutcomeModes.FailBySource;
		}
		else if(!CanSourceAct())
		{
			// Non-damaging actions store a negative value, which ApplyResults treats as a heal; no
			// defence or concealment roll applies.
			outcomeTarget.Value = -GetBaseDamage(sourceCharacter);
		}
		else if(!targetCharacter.ConsumeConcealedRoll())
		{
			outcomeTarget.Outcome = EffectResult.eOutcomeModes.FailByTarget;
		}
		//the standard case.
		else
		{
			//Basic physical damage (referred to as nromal attack)
			//gets moved to the strength of the action for calculation

			outcomeTarget.Value = GetBaseDamage(sourceCharacter);

			int bonusValue = 0;
			switch(GetDamageType())
			{
			case eDamageTypes.Physical:
				// Physical damage is reduced by the target's total defence, magical by its total
				// attack.
				bonusValue = targetCharacter.GetTotalDefense();
				break;
			case eDamageTypes.Magical:
				bonusValue = targetCharacter.GetTotalAttack();
				break;
			}

			//ignore defense rolls against users of a counter fist talisman
			if(SourceItem != null && SourceItem.GetItemActiveClass() == ItemActiveDatabase.eItemActiveClasses.Unique_Fist)
			{
				// The fist talisman skips the reduction and instead varies the base value by the
				// 0.2 factor given.
				outcomeTarget.Value = RandomUtil.VaryInt(outcomeTarget.Value, 0.2f);
			}
			else
			{
				outcomeTarget.Value -= bonusValue;
			}


			// Floor of 1 before multipliers, so a hit that defence fully absorbs still deals
			// damage; for example base 5 against defence 8 gives 1.
			if(outcomeTarget.Value < 1)
			{
				outcomeTarget.Value = 1;
			}

			// Element then target modifier, each rounded; for example 10 with a 1.5 multiplier
			// gives 15, then a modifier of -0.2 gives 12.
			outcomeTarget.Value = Globals.RoundToInt(elementalMultiplier * outcomeTarget.Value);

			//Apply the target's damage modifier now...
			outcomeTarget.Value = Globals.RoundToInt((1f + targetCharacter.GetDamageTakenModifier()) * outcomeTarget.Value);

			// Second floor, as a negative target modifier can round the value down to 0 or below.
			if(outcomeTarget.Value < 1)
			{
				outcomeTarget.Value = 1;
			}

			if(GetSourceCharacterType() == Character.Faction.Player)
			{
				if(SourceItem.IsWeapon())
				{
					outcomeTarget.SourceElement = GetElement();
				}
			}
			
		}
		
		//Clamp the values here.
		outcomeTarget.Value = Globals.ClampInt(outcomeTarget.Value, -MAXHEALTHACTIONDAMAGE, MAXHEALTHACTIONDAMAGE);
		
		// Chosen after clamping so the sign shown matches the stored value.
		outcomeTarget.DisplayMode = GetNumberDisplayMode(outcomeTarget);
		
		// Failed outcomes never add or remove statuses.
		if(outcomeTarget.Outcome == EffectResult.eOutcomeModes.Success)
		{
			
			ApplyStatusEffects(targetCharacter, outcomeTarget, fatigueEffects);
		}
	}
	
	protected virtual void ApplyStatusEffects(Character targetCharacter, EffectResult outcomeTarget, List<StatusEffectEntry> fatigueEffects)
	{
		for(int x = 0; x < fatigueEffects.Count; x++)
		{
			if(fatigueEffects[x].HasEffect())
			{
				// Full resistance (1.0 or more) puts the effect in RemovedStatuses instead of
				// rolling to hit.
				if(targetCharacter.GetResistance(fatigueEffects[x].Effect) >= 1.0f)
				{
					outcomeTarget.RemovedStatuses.Add(fatigueEffects[x].Effect);
				}
				else if(targetCharacter.TryHit(fatigueEffects[x]))
				{
					outcomeTarget.GrantedStatuses.Add(fatigueEffects[x].Effect);
				}

			}
		}
		// Only one message is written; immunity wins over inflicted statuses when both happen.
		if(!Extensions.GeneralExtensions.IsEmpty<eStatusEffects>(outcomeTarget.RemovedStatuses))
		{
			outcomeTarget.Message = targetCharacter.GetName() + " " + Extensions.GeneralExtensions.FormatValue(this, TextKey.MessageBattleStatusImmune) + " ";
			
			for(int x = 0; x < outcomeTarget.RemovedStatuses.Count; x++)
			{
				if(x > 0)
				{
					outcomeTarget.Message += " ";
				}
				// Each status adds its name and accent joined by a pipe, and the message ends with
				// a pipe and "!".
				outcomeTarget.Message += StatusEffectRegistry.GetStatusEffectName(outcomeTarget.RemovedStatuses[x]) + "|" + AccentTable.GetUpperIToThornAccent(outcomeTarget.RemovedStatuses[x]);
			}
			outcomeTarget.Message += "|!";
		}
		
		else if(!Extensions.GeneralExtensions.IsEmpty<eStatusEffects>(outcomeTarget.GrantedStatuses))
		{
			outcomeTarget.Message = targetCharacter.GetName() + " " + Extensions.GeneralExtensions.FormatValue(this, TextKey.MessageBattleStatusInflicted) + " ";
			
			for(int x = 0; x < outcomeTarget.GrantedStatuses.Count; x++)
			{
				if(x > 0)
				{
					outcomeTarget.Message += " ";
				}
				outcomeTarget.Message += StatusEffectRegistry.GetStatusEffectName(outcomeTarget.GrantedStatuses[x]) + "|" + AccentTable.GetUpperIToThornAccent(outcomeTarget.GrantedStatuses[x]);
			}
			outcomeTarget.Message += "|!";
		}
	}
	
	public Character.Faction GetSourceCharacterType()
	{
		// The faction is taken from which source field is set, not from the character.
		if(SourceItem != null)
		{
			return Character.Faction.Player;
		}
		else
		{
			return Character.Faction.Enemy;
		}
	}
	
	//Item Active may be needed for things like already fatigued and other
	//factors that might impact the targets.
	public ItemActive GetSourceItem()
	{
		return SourceItem;
	}

	public AttackInfo GetSourceEnemy()
	{
		return SourceEnemy;
	}

	public bool CanSourceAct()
	{
		Character.Faction sourceType = GetSourceCharacterType();
		
		if(sourceType == Character.Faction.Player)
		{
			// For a hero item the range flag marks it as damaging; the enemy side uses
			// IsElementRelevant.
			return SourceItem.HasRangeFlag();
		}

		return SourceEnemy.IsElementRelevant();
	}
	
	/// <summary>
	/// This method is used to perform post battle operations. It was created
	/// to handle specifics, but could be used to handle others.
	/// </summary>
	protected void ApplyResults(EffectBatch outcomeToReturn)
	{
		for(int x = 0; x < outcomeToReturn.Results.Count; x++)
		{
			//First, let's check to see if the target is still alive.
			EffectResult outcomeData = outcomeToReturn.Results[x];
			// Read before damage is applied, so a kill by this action can be told apart from a
			// target that was already down.
			bool targetWasAlive = outcomeData.Target.IsAlive();

			// Zero changes no health, and neither branch runs.
			if(outcomeData.Value > 0)
			{
				outcomeData.Target.TakeDamage(outcomeData.Value);
			}
			
			if(outcomeData.Value < 0)
			{
				outcomeData.Target.Heal(-outcomeData.Value);
			}
			
			// Statuses are removed before new ones are granted, so an effect in both lists ends up
			// applied.
			for(int i = 0; i < outcomeData.AppliedStatuses.Count; i++)
			{
				outcomeData.Target.RemoveStatusEffect(outcomeData.AppliedStatuses[i]);
			}
			
			for(int i = 0; i < outcomeData.GrantedStatuses.Count; i++)
			{
				outcomeData.Target.ApplyStatusEffect(outcomeData.GrantedStatuses[i]);
			}

			//Unless the action comes from the fist talisman, enemy targets lose their fresh state.
			if(GetSourceItem() == null || GetSourceItem().GetData().activeItem.ActiveClass != ItemActiveDatabase.eItemActiveClasses.Unique_Fist)
			{
				if(outcomeData.Target.IsEnemy()) //if it is a monster
				{
					((CharacterEnemy)outcomeData.Target).ClearFresh();
				}
			}

			//Flag targets that were killed by this action.
			if(targetWasAlive && outcomeData.Target.IsAlive() == false)
			{
				outcomeData.IsKilled = true;
			}
		}
	}
	
	/// <summary>
	/// Gets the element modifier associated with the source character and
	/// one of the targets.
	/// </summary>
	/// <param name="targetCharacter">Target character.</param>
	protected void ApplyElementRelation(Character targetCharacter, ref float elementMultiplier, ref eElementRelations elementRelationship)
	{
		eElements dataObjectElement = GetElement();
		
		switch(targetCharacter.GetFaction())
		{
		// Heroes work out their own relation; enemies go through the session table for their
		// single element.
		case Character.Faction.Player:
			((CharacterHero)targetCharacter).GetElementRelation(dataObjectElement, ref elementMultiplier, ref elementRelationship);			
			break;
		case Character.Faction.Enemy:
			elementRelationship = GameSession.GetElementRelation(dataObjectElement, ((CharacterEnemy)targetCharacter).GetElement());
			elementMultiplier = GameSession.GetRelationMultiplier(elementRelationship);
			
			break;
		}
	}
	
	/// <summary>
	/// Gets the basic output value of this attack before it is ebhanced by
	/// the element of the target and the element of the item
	/// </summary>
	/// <returns>The base health action.</returns>
	/// <param name="sourceCharacter">Source character.</param>
	protected int GetBaseDamage(Character sourceCharacter)
	{
		//Apply Character's Traits
		int ret_BaseAction = 0; 
		switch(GetSourceCharacterType())
		{
			case Character.Faction.Player:
				ret_BaseAction = SourceItem.CalculateDamage((CharacterHero)sourceCharacter);
				break;
			case Character.Faction.Enemy:
				ret_BaseAction = SourceEnemy.MinDamage;
				break;
		}

		//debuffs like atrophy most notable in the recalc phase but not in the defense..
		ret_BaseAction = Globals.RoundToInt((1f + sourceCharacter.GetDamageDealtModifier()) * ret_BaseAction);

		return ret_BaseAction;
	}
	
	protected virtual EffectResult.eNumberDisplayModes GetNumberDisplayMode(EffectResult outcomeToReturn)
	{
		switch(GetSourceCharacterType())
		{
		case Character.Faction.Player:
			// A zero value from a damaging source still shows as damage, not as a heal.
			if(outcomeToReturn.Value > 0 || (outcomeToReturn.Value == 0 && SourceItem.HasRangeFlag()))
			{
				return EffectResult.eNumberDisplayModes.Damage;
			}
			else
			{
				return EffectResult.eNumberDisplayModes.Heal;
			}
		case Character.Faction.Enemy:
			if(outcomeToReturn.Value > 0 || (outcomeToReturn.Value == 0 && SourceEnemy.IsElementRelevant()))
			{
				return EffectResult.eNumberDisplayModes.Damage;
			}
			else
			{
				return EffectResult.eNumberDisplayModes.Heal;
			}
		// Unreachable while the faction is only ever Player or Enemy.
		default:
			return EffectResult.eNumberDisplayModes.NoDisplay;
		}
		
	}
	
	public eElements GetElement()
	{
		switch(GetSourceCharacterType())
		{
		case Character.Faction.Player:
			return SourceItem.GetElement();
		case Character.Faction.Enemy:
			return SourceEnemy.Element;
		default:
			return eElements.Neutral;
		}
	}
	
	public Character GetLastTarget()
	{
		return _sourceCharacter;
	}
	
	public string GetSourceName()
	{
		switch(GetSourceCharacterType())
		{
		case Character.Faction.Player:
			return SourceItem.GetName();
		case Character.Faction.Enemy:
			return SourceEnemy.GetName();
		default:
			return "BAD TYPE";
		}
	}
	
	/// <summary>
	/// Unfortunately, if more than one damage type is supported on spells, this
	/// will have to change. However, the reason we need this is because when we are
	/// calculating shielding, we don't want to always apply all damage types to all
	/// defenses. Inputs aside, we essentially need a single damage type to process as
	/// our calculation depends on it.
	/// </summary>
	/// <returns>The damage type.</returns>
	public eDamageTypes GetDamageType()
	{
		switch(GetSourceCharacterType())
		{
		case Character.Faction.Player:
			return SourceItem.GetDamageType();
		case Character.Faction.Enemy:
			return SourceEnemy.DamageType;
		default:
			return eDamageTypes.Physical;
		}
	}

	protected void AddAllStatusEffects(EffectResult outcomeData)
	{
		// Fills AppliedStatuses, which ApplyResults removes from the target, so this clears every
		// listed status.
		outcomeData.AppliedStatuses.Add(eStatusEffects.Bleeding);
		outcomeData.AppliedStatuses.Add(eStatusEffects.Burning);
		outcomeData.AppliedStatuses.Add(eStatusEffects.Confused);
		outcomeData.AppliedStatuses.Add(eStatusEffects.Cursed);
		outcomeData.AppliedStatuses.Add(eStatusEffects.Dull);
		outcomeData.AppliedStatuses.Add(eStatusEffects.Infested);
		outcomeData.AppliedStatuses.Add(eStatusEffects.Poisoned);
		outcomeData.AppliedStatuses.Add(eStatusEffects.Sick);
		outcomeData.AppliedStatuses.Add(eStatusEffects.Soft);
		outcomeData.AppliedStatuses.Add(eStatusEffects.Stunned);
	}
}
