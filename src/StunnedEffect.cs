/// <summary>
/// Status effect whose start, tick and expire hooks are empty, with no modifiers.
/// </summary>
public class StunnedEffect : StatusEffect
{
	protected override void OnStart()
	{
	}


	protected override void OnTick()
	{
	}


	protected override void OnExpire()
	{
	}
}
