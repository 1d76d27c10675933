/// <summary>
/// Status effect with no turn-based behaviour that only reports modifiers: a positive damage-dealt
/// value and equal negative movement and accuracy values, so the holder hits harder but moves and
/// aims worse.
/// </summary>
public class FrenziedEffect : StatusEffect
{
	private static readonly float DAMAGE_DEALT_BONUS = 0.5f;
	private static float MOVEMENT_PENALTY = -0.5f;
	private static float ACCURACY_PENALTY = -0.5f;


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
	/// Damage dealt gets +0.5 while movement and accuracy each get -0.5.
	/// </summary>
	public override float GetDamageDealtModifier()
	{
		return DAMAGE_DEALT_BONUS;
	}


	public override float GetMovementModifier()
	{
		return MOVEMENT_PENALTY;
	}


	public override float GetAccuracyModifier()
	{
		return ACCURACY_PENALTY;
	}
}
