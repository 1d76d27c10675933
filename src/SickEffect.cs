public class SickEffect : StatusEffect
{
	/// <summary>
	/// Returned as the defence modifier, lowering it by a quarter.
	/// </summary>
	private static readonly float MULTIPLIER = -0.25f;


	protected override void OnStart()
	{
	}


	protected override void OnTick()
	{
	}


	protected override void OnExpire()
	{
	}


	public override float GetDefenseModifier()
	{
		return MULTIPLIER;
	}
}
