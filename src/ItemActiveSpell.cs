/*
 * Spell item using the standard combat action, with modifiers taken from its spell data's
 * Effects2.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemActiveSpell : ItemActive
{   
    #region ItemInterface
    protected override void CreateBehaviour()
    {
        Behaviour = new ItemCombatAction(this);
    }

    public override List<StatusEffectEntry> GetModifiers()
    {
        return Data.GetSpellData().Effects2;
    }
    #endregion
}
