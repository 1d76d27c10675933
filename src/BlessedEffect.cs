public class BlessedEffect : StatusEffect
{
	/// <summary>
	/// Returned as the defence modifier, raising it by a quarter. This is the opposite of Sick.
	/// </summary>
	private static readonly float MULTIPLIER = 0.25f;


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
