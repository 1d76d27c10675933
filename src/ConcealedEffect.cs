/// <summary>
/// Status effect with no turn behaviour; exposes a public DefaultValue of 0.5.
/// </summary>
public class ConcealedEffect : StatusEffect
{
	public static readonly float DefaultValue = 0.5f;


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
