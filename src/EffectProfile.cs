/// <summary>
/// Bundles how an attack looks and sounds: an impact effect and sound, a projectile effect and
/// sound, and a scale. The default is a blunt impact with no projectile and no sounds, and
/// SetImpact and SetProjectile each change one effect together with its sound.
/// </summary>
public class EffectProfile
{
    public EffectTypes.eEffectTypesImpact ImpactType;
    public EffectTypes.eEffectTypesProjectile ProjectileType;
    public EffectTypes.eEffectSounds ImpactSound;
    public EffectTypes.eEffectSounds ProjectileSound;
    public float Scale;

    public EffectProfile()
    {
        ImpactType = EffectTypes.eEffectTypesImpact.Blunt;
        ProjectileType = EffectTypes.eEffectTypesProjectile.None;
        ImpactSound = EffectTypes.eEffectSounds.None;
        ProjectileSound = EffectTypes.eEffectSounds.None;
        Scale = -1f;
    }

    /// <summary>
    /// Arguments come as impact type, impact sound, projectile type, projectile sound, unlike the
    /// field order; scale defaults to -1 as in the parameterless constructor.
    /// </summary>
    public EffectProfile(EffectTypes.eEffectTypesImpact impactType, EffectTypes.eEffectSounds impactSound, EffectTypes.eEffectTypesProjectile projectileType, EffectTypes.eEffectSounds projectileSound, float scale = -1)
    {
        ImpactType = impactType;
        ProjectileType = projectileType;
        ImpactSound = impactSound;
        ProjectileSound = projectileSound;
        Scale = scale;
    }

    public void SetImpact(EffectTypes.eEffectTypesImpact type, EffectTypes.eEffectSounds sound)
    {
        ImpactType = type;
        ImpactSound = sound;
    }

    public void SetProjectile(EffectTypes.eEffectTypesProjectile type, EffectTypes.eEffectSounds sound)
    {
        ProjectileType = type;
        ProjectileSound = sound;
    }
}
