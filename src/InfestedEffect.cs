/// <summary>
/// Does nothing while active, then deals 25 times DamageOutputRaw once, on expiry.
/// </summary>
public class InfestedEffect : StatusEffect
{
	private static int INFESTED_DAMAGE_FLAT = 25;


	protected override void OnStart()
	{
	}


	protected override void OnTick()
	{
	}


	protected override void OnExpire()
	{
		ShowDamage(Globals.RoundToInt(GameBalance.DamageOutputRaw * INFESTED_DAMAGE_FLAT));
	}
}
