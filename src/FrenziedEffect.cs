public class FrenziedEffect : StatusEffect
{
	private static readonly float MISS_MULTIPLIER = 0.5f;
	private static float MISS_CAP = -0.5f;
	private static float PIERCE_CAP = -0.5f;


	protected override void OnStart()
	{
	}


	protected override void OnTick()
	{
	}


	protected override void OnExpire()
	{
	}


	/// <summary>
	/// Despite the constant names, defence gets +0.5 while movement and accuracy each get -0.5.
	/// </summary>
	public override float GetDefenseModifier()
	{
		return MISS_MULTIPLIER;
	}


	public override float GetMovementModifier()
	{
		return MISS_CAP;
	}


	public override float GetAccuracyModifier()
	{
		return PIERCE_CAP;
	}
}
