/// <summary>
/// Pairs a status effect with a Seconds value, which comes either from a percent passed through
/// Globals.PercentToClampedFloat or from a reader, and saves the effect and then Seconds.
/// </summary>
public class StatusEffectEntry
{
    public eStatusEffects Effect;
    public float Seconds;

    public StatusEffectEntry(eStatusEffects _Effect, int _Percent)
    {
        Effect = _Effect;
        Seconds = Globals.PercentToClampedFloat(_Percent);
    }

    public StatusEffectEntry(EncryptedBinaryReader _Packer)
    {
        Effect = _Packer.ReadEnum<eStatusEffects>();
        // The read order must match Serialize.
        Seconds = _Packer.ReadFloat();
    }

    public void Serialize(EncryptedFileWriter _Packer)
    {
        _Packer.Write(Effect);
        _Packer.Write(Seconds);
    }

    public bool HasEffect()
    {
        // None stands for no status effect.
        return Effect != eStatusEffects.None;
    }
}
