/// <summary>
/// Monster is separate from Entity and stores four elemental factors (fire, water, earth and air),
/// each converted from an integer percent by Globals.PercentToFloat. It also holds a status entry,
/// and every value except id and label defaults to zero or None.
/// </summary>
public class Monster {
    public int Id;
    public string Label;
    public float FireFactor;
    public float WaterFactor;
    public float EarthFactor;
    public float AirFactor;
    public StatusEffectEntry Status;

    public Monster(
        int id,
        string label,
        int firePercent = 0,
        int waterPercent = 0,
        int earthPercent = 0,
        int airPercent = 0,
        eStatusEffects statusEffect = eStatusEffects.None,
        int statusDuration = 0 ) {
        Id = id;
        Label = label;
        FireFactor = Globals.PercentToFloat( firePercent );
        WaterFactor = Globals.PercentToFloat( waterPercent );
        EarthFactor = Globals.PercentToFloat( earthPercent );
        AirFactor = Globals.PercentToFloat( airPercent );
        Status = new StatusEffectEntry( statusEffect, statusDuration );
    }
}
