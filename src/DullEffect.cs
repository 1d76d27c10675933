/// <summary>
/// Does nothing per turn and only reports an accuracy modifier of -0.75.
/// </summary>
public class DullEffect : StatusEffect
{
	private static float MULTIPLIER = -0.75f;


	protected override void OnStart()
	{
	}


	protected override void OnTick()
	{
	}


	protected override void OnExpire()
	{
	}


	public override float GetAccuracyModifier()
	{
		return MULTIPLIER;
	}
}
