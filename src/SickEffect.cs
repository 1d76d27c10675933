public class SickEffect : StatusEffect
{
	/// <summary>
	/// Returned as the damage-dealt modifier, lowering the damage dealt by a quarter.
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


	public override float GetDamageDealtModifier()
	{
		return MULTIPLIER;
	}
}
