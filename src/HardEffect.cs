/// <summary>
/// Does nothing per turn and only reports a movement modifier of +0.75.
/// </summary>
public class HardEffect : StatusEffect
{
	private static float MULTIPLIER = 0.75f;


	protected override void OnStart()
	{
	}


	protected override void OnTick()
	{
	}


	protected override void OnExpire()
	{
	}


	public override float GetMovementModifier()
	{
		return MULTIPLIER;
	}
}
