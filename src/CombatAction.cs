/*
 * Holds a monster's combat action: its source monster, name, element, power, cooldown and
 * priority, plus lists of hits, status effects and weighted buffs. The constructor starts all
 * three lists empty, ApplyBuffs fills Buffs from text lines through WeightedItem's parser, and Log
 * joins the fields into one comma-separated line with bracketed status and buff groups.
 */
using System.Collections.Generic;

public class CombatAction
{
    public MonsterDatabase.MonsterId Source;
    public string Name;
    public int Power;
    public int Cooldown;
    public int Priority;
    public eElements Element;
    public List<eStatusEffects> StatusEffects;
    public List<AttackInfo> Hits;
    public List<WeightedItem> Buffs;

    public CombatAction(MonsterDatabase.MonsterId source, string name, eElements element, int power, int cooldown, int priority)
    {
        Source = source;
        Name = name;
        Power = power;
        Cooldown = cooldown;
        Priority = priority;
        Element = element;
        Hits = new List<AttackInfo>();
        StatusEffects = new List<eStatusEffects>();
        Buffs = new List<WeightedItem>();
    }

    public string GetName()
    {
        return Name;
    }

    public void ApplyBuffs(List<string> lines)
    {
        // Buffs is passed by ref, so the parser may replace the list rather than only add to it.
        WeightedItem.ParseWeightedItems(lines, ref Buffs);
    }

    public void Log()
    {
        string line = Source.ToString() + "," + GetName() + "," + Element.ToString() + "," + Power.ToString() + "," + Cooldown.ToString() + "," + Priority.ToString() + ",[";
        foreach (eStatusEffects status in StatusEffects)
        {
            line = line + status.ToString() + ",";
        }
        line += "],[";
        foreach (WeightedItem buff in Buffs)
        {
            line = line + buff.Weight.ToString() + buff.Text + ",";
        }
        line += "],";
    }
}
