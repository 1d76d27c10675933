/*
 * Item records whose fields are filled in by loaders. Every item keeps its class, slot, price,
 * model and four stat bonuses, and SetBonuses turns those bonuses from whole percents into
 * fractions. The effect-bearing subclasses also read a count-prefixed list of tagged records from
 * an EncryptedBinaryReader, sorting them into status effects and plain values. The remaining
 * subclasses only add element, damage-type or note fields.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ItemBase
{
    public ItemActiveDatabase.eItemActiveClasses ItemClass;

    public DamageCategory Slot;
    public int Price;
    public float AttackBonus;
    public float DefenseBonus;

    public float SpeedBonus;
    public float LuckBonus;

    public EffectProfile Model;

    public string Description2;

    public ItemBase(ItemActiveDatabase.eItemActiveClasses eItemArgument)
    {
        ItemClass = eItemArgument;
    }
    /// <summary>
    /// Needs at least four entries, in the order attack, defense, speed, luck. Each is multiplied
    /// by 0.01, so {25, -10, 0, 5} gives 0.25, -0.1, 0 and 0.05.
    /// </summary>
    public void SetBonuses(int[] bonusesArgument)
    {
        AttackBonus = 0.01f * bonusesArgument[0];
        DefenseBonus = 0.01f * bonusesArgument[1];
        SpeedBonus = 0.01f * bonusesArgument[2];
        LuckBonus = 0.01f * bonusesArgument[3];
    }
}

public abstract class EffectItemBase : ItemBase
{
    public string Text;

    public List<int> Values;

    public List<StatusEffectEntry> Effects2;

    public EffectItemBase(ItemActiveDatabase.eItemActiveClasses eItemArgument) : base(eItemArgument) { }

    /// <summary>
    /// Replaces both lists on every call, then reads a record count followed by that many records,
    /// each starting with an int tag.
    /// </summary>
    public void ReadEffects(EncryptedBinaryReader objectFileToRead)
    {
        Values = new List<int>();
        Effects2 = new List<StatusEffectEntry>();
        for (int count = objectFileToRead.ReadInt(), controlVar = 0; controlVar < count; controlVar++)
        {
            int flag = objectFileToRead.ReadInt();
            switch (flag)
            {
                // Tag 0 carries an enum effect followed by an int percent.
                case 0:
                    {
                        eStatusEffects statusEffectsEnum = objectFileToRead.ReadEnum<eStatusEffects>();
                        int percent = objectFileToRead.ReadInt();
                        Effects2.Add(new StatusEffectEntry(statusEffectsEnum, percent));
                        break;
                    }
                // Tag 1 carries one int, appended to Values. No payload is read for any other tag,
                // so the next int is taken as the following record's tag.
                case 1:
                    {
                        int value = objectFileToRead.ReadInt();
                        Values.Add(value);
                        break;
                    }
            }
        }
    }
    /// <summary>
    /// The index counts only tag-1 records, in stream order: records tagged 0, 1, 0, 1 give Values
    /// indexes 0 and 1.
    /// </summary>
    public float GetValue(int index)
    {
        return Globals.PercentToFloat(Values[index]);
    }
}

public class ItemWithDescriptions : ItemBase
{
    public List<string> Notes;
    public ItemWithDescriptions(ItemActiveDatabase.eItemActiveClasses eItemArgument) : base(eItemArgument) { }
}
public class EffectItem : EffectItemBase
{
    public EffectItem(ItemActiveDatabase.eItemActiveClasses eItemArgument) : base(eItemArgument) { }
}
public class ElementalItem : EffectItemBase
{
    public eElements Element;
    public ElementalItem(ItemActiveDatabase.eItemActiveClasses eItemArgument) : base(eItemArgument) { }
}
public class ElementalDamageItem : EffectItemBase
{
    public eDamageTypes DamageType;
    public eElements Element;
    public ElementalDamageItem(ItemActiveDatabase.eItemActiveClasses eItemArgument) : base(eItemArgument) { }
}

public class DamageItem : EffectItemBase
{
    public eDamageTypes DamageType;
    public int Amount;
    public DamageItem(ItemActiveDatabase.eItemActiveClasses eItemArgument) : base(eItemArgument)
    { }

}
