public class BarreledEffect : StatusEffect
{
	/// <summary>
	/// Returned as the damage-taken modifier, so the damage the target takes is halved.
	/// </summary>
	private static readonly float MULTIPLIER = -0.5f;

	protected override void OnStart()
	{
	}


	protected override void OnTick()
	{
	}


	protected override void OnExpire()
	{
	}


	public override float GetDamageTakenModifier()
	{
		return MULTIPLIER;
	}
}
