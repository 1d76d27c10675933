/// <summary>
/// Deals four times GameBalance.DamageOutputRaw on every Tick, including the start and expiry
/// turns.
/// </summary>
public class BurningEffect : StatusEffect
{
	private static int BURN_AMOUNT = 4;


	protected override void OnStart()
	{
		OnTick();
	}


	protected override void OnTick()
	{
		ShowDamage(Globals.RoundToInt(GameBalance.DamageOutputRaw * BURN_AMOUNT));
	}


	protected override void OnExpire()
	{
		OnTick();
	}
}
