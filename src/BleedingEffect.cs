/// <summary>
/// Damages the target on every Tick, including start and expiry, by a share of current health.
/// </summary>
public class BleedingEffect : StatusEffect
{
	private static float SELF_DAMAGE_AMOUNT = 0.06f;


	protected override void OnStart()
	{
		OnTick();
	}


	protected override void OnTick()
	{
		ApplyBleedDamage(SELF_DAMAGE_AMOUNT);
	}


	protected override void OnExpire()
	{
		OnTick();
	}
}
