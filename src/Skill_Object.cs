/*
 * Holds the records that one combat action produces. An EffectBatch ties the acting
 * CombatActionBase to a list of EffectResult entries. Each entry stores the affected character's
 * value, element, status changes, message and outcome.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectBatch
{
   public CombatActionBase Context;
   public List<EffectResult> Results;

   public EffectBatch(CombatActionBase context)
   {
      this.Context = context;
      // Starts empty, so callers can add results without a null check.
      this.Results = new List<EffectResult>();
   }
}

public class EffectResult
{
   #region [[ ENUMERATIONS ]]
   public enum eOutcomeModes { Success, FailBySource, FailByTarget };
   public enum eNumberDisplayModes { NoDisplay, Damage, Heal };
   #endregion

   #region [[ FIELDS ]]
   public Character Target;
   public int Value;
   public eElements Element;
   public eStatusEffects Status;
   public bool IsKilled;
   public eNumberDisplayModes DisplayMode;
   public EffectProfile Modifiers;
   public eElementRelations Relation;
   public List<eStatusEffects> GrantedStatuses;
   public List<eStatusEffects> RemovedStatuses;
   public List<eStatusEffects> AppliedStatuses;
   public string Message;
   public eOutcomeModes Outcome;
   public eElements SourceElement;
   #endregion

   #region [[ CREATION/DELETION ]]
   /// <summary>
   /// The given character becomes Target. Every field starts neutral, successful and not displayed,
   /// and each result gets its own new lists, so changes to one result never show in another.
   /// </summary>
   public EffectResult(Character instigator)
   {
      this.Target = instigator;
      this.Value = 0;
      this.Element = eElements.Neutral;
      this.Status = eStatusEffects.None;
      this.IsKilled = false;
      this.Outcome = eOutcomeModes.Success;
      this.DisplayMode = eNumberDisplayModes.NoDisplay;
      this.Modifiers = new EffectProfile();
      this.Relation = eElementRelations.Neutral;
      this.GrantedStatuses = new List<eStatusEffects>();
      this.RemovedStatuses = new List<eStatusEffects>();
      this.AppliedStatuses = new List<eStatusEffects>();
      this.Message = System.String.Empty;
      this.SourceElement = eElements.Neutral;
   }
   #endregion
}
