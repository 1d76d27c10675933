/// <summary>
/// Damage that grows each turn: start sets severity to 3 without hurting, then every tick and the
/// expiry add 1 and deal severity times DamageOutputRaw, so 4, 5, 6.
/// </summary>
public class PoisonedEffect : StatusEffect
{
	private int poisonSeverity;
	private static int POISON_SEVERITY_BASE = 3;
	private static int POISON_AMOUNT = 1;


	public override void Serialize(EncryptedFileWriter s)
	{
		base.Serialize(s);
		// Written after the base fields, so Initialize must read it only after base.Initialize has
		// consumed those.
		s.Write(poisonSeverity);
	}


	public override void Initialize(Character newOwner, eStatusEffects newStatusType, EncryptedBinaryReader newObtainedInformation)
	{
		base.Initialize(newOwner, newStatusType, newObtainedInformation);
		if (newObtainedInformation != null)
		{
			poisonSeverity = newObtainedInformation.ReadInt();
		}
	}


	protected override void OnStart()
	{
		poisonSeverity = POISON_SEVERITY_BASE;
	}


	protected override void OnTick()
	{
		poisonSeverity += POISON_AMOUNT;
		ShowDamage(Globals.RoundToInt(GameBalance.DamageOutputRaw * poisonSeverity));
	}


	protected override void OnExpire()
	{
		OnTick();
	}
}
