/// <summary>
/// Base type for combat characters. The constructor copies the id, name and stat values into
/// public, mutable fields. It wraps the element and its amount in an ElementAffinity, and the
/// status effect and its duration in a StatusEffectEntry.
/// </summary>
public abstract class Entity {
    public int Id;
    public string Name;
    public int Attack;
    public int Defense;
    public int Health;
    public int Speed;
    public int Cost;
    public ElementAffinity Element;
    public StatusEffectEntry StatusEffect;

    public Entity(
        int id,
        string name,
        int attack,
        int defense,
        int health,
        int speed,
        int cost,
        eElements element,
        int elementAmount,
        eStatusEffects statusEffect,
        int statusDuration ) {
        Id = id;
        Name = name;
        Attack = attack;
        Defense = defense;
        Health = health;
        Speed = speed;
        Cost = cost;
        Element = new ElementAffinity( 
            element, 
            elementAmount );
        StatusEffect = new StatusEffectEntry(
            statusEffect,
            statusDuration );
    }
}
