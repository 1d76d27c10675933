/// <summary>
/// Enemy is an Entity built from the same combat stats. Its constructor passes id, name, stats,
/// cost, element and status effect straight to the base constructor and adds no fields of its own.
/// </summary>
public class Enemy : Entity {
    public Enemy(
        int id,
        string name,
        int weightPercent,
        int attack,
        int defense,
        int health,
        int speed,
        int cost,
        eElements element,
        int elementAmount,
        eStatusEffects statusEffect,
        int statusDuration ) 
        : base(
            id,
            name,
            attack,
            defense,
            health,
            speed,
            cost,
            element,
            elementAmount,
            statusEffect,
            statusDuration ) {
    }
}
