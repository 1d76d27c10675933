/// <summary>
/// Hero2 is an Entity that also carries a float Weight. The constructor passes every other stat to
/// the base constructor and converts the whole-number weightPercent through
/// Globals.PercentToClampedFloat.
/// </summary>
public class Hero2 : Entity {
    public float Weight;

    public Hero2(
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
        Weight = Globals.PercentToClampedFloat( weightPercent );
    }
}
