/// <summary>
/// Base for timed status effects on a character. Apply builds a new effect whose turn count is the
/// registry Level; ApplyFromSource rebuilds one from saved data, reading the type first to pick the
/// subclass. Each Tick runs one lifecycle step and returns that step's damage popup, tagged with
/// the effect type.
/// </summary>
public abstract class StatusEffect
{
	protected StatusEffectData data;
	protected int remainingTurns;
	protected bool isPendingStart;
	protected Character target;
	protected EffectResult numberPopup;


	protected abstract void OnStart();


	protected abstract void OnTick();


	protected abstract void OnExpire();


	/// <summary>
	/// Maps each type to its subclass; any type not listed returns null.
	/// </summary>
	private static StatusEffect Create(eStatusEffects type)
	{
		switch (type)
		{
			case eStatusEffects.Barreled:
				return new BarreledEffect();
			case eStatusEffects.Bleeding:
				return new BleedingEffect();
			case eStatusEffects.Blessed:
				return new BlessedEffect();
			case eStatusEffects.Burning:
				return new BurningEffect();
			case eStatusEffects.Concealed:
				return new ConcealedEffect();
			case eStatusEffects.Confused:
				return new ConfusedEffect();
			case eStatusEffects.Cursed:
				return new CursedEffect();
			case eStatusEffects.Dull:
				return new DullEffect();
			case eStatusEffects.Frenzied:
				return new FrenziedEffect();
			case eStatusEffects.Hard:
				return new HardEffect();
			case eStatusEffects.Infested:
				return new InfestedEffect();
			case eStatusEffects.Poisoned:
				return new PoisonedEffect();
			case eStatusEffects.Sick:
				return new SickEffect();
			case eStatusEffects.Soft:
				return new SoftEffect();
			case eStatusEffects.Stunned:
				return new StunnedEffect();
			case eStatusEffects.Witty:
				return new WittyEffect();
			default:
				return null;
		}
	}


	public static StatusEffect Apply(Character newTarget, eStatusEffects type)
	{
		StatusEffect effect = Create(type);
		effect.Initialize(newTarget, type, null);
		return effect;
	}


	public static StatusEffect ApplyFromSource(Character newTarget, EncryptedBinaryReader reader)
	{
		eStatusEffects type = reader.ReadEnum<eStatusEffects>();
		StatusEffect effect = Create(type);
		effect.Initialize(newTarget, type, reader);
		return effect;
	}


	/// <summary>
	/// New effects take the registry Level and wait to start; restored ones read the count and
	/// start flag in Serialize's order.
	/// </summary>
	public virtual void Initialize(Character newTarget, eStatusEffects type, EncryptedBinaryReader reader)
	{
		data = StatusEffectRegistry.GetStatusEffect(type);
		target = newTarget;
		if (reader == null)
		{
			remainingTurns = data.Level;
			isPendingStart = true;
		}
		else
		{
			remainingTurns = reader.ReadInt();
			isPendingStart = reader.ReadBool();
		}
	}


	public virtual void Serialize(EncryptedFileWriter writer)
	{
		// The type goes first because ApplyFromSource reads it before Initialize reads the rest.
		writer.Write(data.Effect);
		writer.Write(remainingTurns);
		writer.Write(isPendingStart);
	}


	public eStatusEffects GetEffectType()
	{
		return data.Effect;
	}


	public EffectResult Tick()
	{
		// Cleared on each call so a step that deals no damage returns null.
		numberPopup = null;
		// The first call only runs OnStart. With Level 3, later calls run OnTick at 2, OnTick at
		// 1, then OnExpire and removal at 0; a negative count is never decremented, so only OnTick
		// runs.
		if (isPendingStart)
		{
			isPendingStart = false;
			OnStart();
		}
		else
		{
			if (remainingTurns > 0)
			{
				remainingTurns--;
			}
			if (remainingTurns == 0)
			{
				OnExpire();
				target.RemoveStatusEffect(data.Effect);
			}
			else
			{
				OnTick();
			}
		}
		if (numberPopup != null)
		{
			numberPopup.Status = data.Effect;
		}
		return numberPopup;
	}


	public virtual float GetMovementModifier()
	{
		return 0f;
	}


	public virtual float GetAccuracyModifier()
	{
		return 0f;
	}


	public virtual float GetDamageDealtModifier()
	{
		return 0f;
	}


	public virtual float GetDamageTakenModifier()
	{
		return 0f;
	}


	protected void ShowDamage(int amount)
	{
		// Sets IsKilled only when this damage takes the target from alive to dead.
		bool wasAlive = target.IsAlive();
		numberPopup = new EffectResult(target);
		numberPopup.DisplayMode = EffectResult.eNumberDisplayModes.Damage;
		numberPopup.Value = amount;
		target.TakeDamage(numberPopup.Value);
		if (wasAlive && !target.IsAlive())
		{
			numberPopup.IsKilled = true;
		}
	}


	protected void ApplyPercentDamage(float percent)
	{
		ShowDamage(Globals.RoundToInt(percent * target.GetMaxHealth()));
	}


	protected void ApplyBleedDamage(float percent)
	{
		// Uses current health, held to 1..999: 6% of 10 rounds up to 1, and 6% of 20000 caps at
		// 999.
		int amount = Globals.ClampInt(Globals.RoundToInt(percent * target.GetHealth()), 1, 999);
		ShowDamage(amount);
	}


	public bool IsActive()
	{
		// False once the target dies or if no target was set.
		return target != null && target.IsAlive();
	}
}
