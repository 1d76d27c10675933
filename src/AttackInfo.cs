/*
 * Describes one attack: its name, damage category, damage type, element, damage range, status
 * effects, visual profile and a combat handler built around the attack itself, plus checks for
 * whether it is physical and whether its element matters.
 */
using System.Collections.Generic;

public class AttackInfo
{
    public string Name;
    public DamageCategory Category;
    public eDamageTypes DamageType;
    public eElements Element;
    public List<StatusEffectEntry> Effects;
    public int MinDamage;
    public int MaxDamage;
    public EffectProfile Profile;
    public CombatActionBase Handler;

    public AttackInfo(string name)
    {
        Name = name;
        Effects = new List<StatusEffectEntry>();
        // The handler is bound to this instance; Profile is not set here and stays null until
        // assigned.
        Handler = new EnemyCombatAction(this);
    }

    public string GetName()
    {
        return Name;
    }

    public bool IsPhysical()
    {
        return Category == DamageCategory.Melee || Category == DamageCategory.Ranged;
    }

    public bool IsElementRelevant()
    {
        return GameSession.IsRegularEncounter(Category);
    }

    public CombatActionBase GetHandler()
    {
        return Handler;
    }
}
