using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fighter in battle, hero or enemy: faction, health, status effects and the frames it shows.
/// Health itself lives in the subclasses through GetHealth, GetMaxHealth and SetHealth.
/// </summary>
public abstract class Character : MonoBehaviour
{
	public enum Faction
	{
		Player,
		Enemy
	}

	/// <summary>
	/// Index into FrameSpriteIds. NPC uses FrameA, FrameB and Moving for its own three frames.
	/// </summary>
	public enum eAnimationFrames
	{
		Idle1 = 0,
		Idle2 = 1,
		Walking = 2,
		AttackMelee = 3,
		AttackRanged = 4,
		Magic = 5,
		Pray = 6,
		Portrait = 7,
		FrameA = Idle1,
		FrameB = Idle2,
		Moving = Walking
	}

	public tk2dSprite Sprite;
	public Animation2DSync SpriteSync;
	public DamageAnimation DamageFlash;
	public Material FlashMaterial;
	public int[] FrameSpriteIds;
	/// <summary>The local x that DamageAnimation shakes the character around.</summary>
	public float Opacity;
	public List<StatusEffect> StatusEffects = new List<StatusEffect>();

	private Faction m_Faction;

	public void Initialize(Faction faction)
	{
		m_Faction = faction;
		StatusEffects = new List<StatusEffect>();
		Sprite = GetComponent<tk2dSprite>();
		if (SpriteSync == null)
			SpriteSync = GetComponent<Animation2DSync>();
		LoadFrameSprites();
	}

	protected virtual void LoadFrameSprites()
	{
		FrameSpriteIds = new int[8];
	}

	#region Faction
	public Faction GetFaction()
	{
		return m_Faction;
	}

	public bool IsPlayer()
	{
		return m_Faction == Faction.Player;
	}

	public bool IsEnemy()
	{
		return m_Faction == Faction.Enemy;
	}

	public virtual bool IsBoss()
	{
		return false;
	}

	public virtual string GetName()
	{
		return name;
	}
	#endregion

	#region Health
	public abstract int GetHealth();
	public abstract int GetMaxHealth();
	public abstract void SetHealth(int value);

	public bool IsAlive()
	{
		return GetHealth() > 0;
	}

	public void TakeDamage(int amount)
	{
		SetHealth(GetHealth() - amount);
	}

	public void Heal(int amount)
	{
		// The dead are not healed; reviving goes through ResetHealth.
		if (IsAlive())
			SetHealth(GetHealth() + amount);
	}

	public void ResetHealth()
	{
		SetHealth(GetMaxHealth());
	}

	/// <summary>Keeps the stored health within 0..max.</summary>
	public void ClampHealth()
	{
		int health = GetHealth();
		if (health < 0 || health > GetMaxHealth())
			SetHealth(Globals.ClampInt(health, 0, GetMaxHealth()));
	}
	#endregion

	#region Status effects
	public bool HasStatusEffect(eStatusEffects effect)
	{
		return FindStatusEffect(effect) != null;
	}

	private StatusEffect FindStatusEffect(eStatusEffects effect)
	{
		for (int i = 0; i < StatusEffects.Count; i++)
			if (StatusEffects[i].GetEffectType() == effect)
				return StatusEffects[i];
		return null;
	}

	/// <summary>A new effect replaces one of the same kind, so its turns start again.</summary>
	public void ApplyStatusEffect(eStatusEffects effect)
	{
		if (effect == eStatusEffects.None || !IsAlive())
			return;
		RemoveStatusEffect(effect);
		StatusEffects.Add(StatusEffect.Apply(this, effect));
	}

	public void RemoveStatusEffect(eStatusEffects effect)
	{
		StatusEffect found = FindStatusEffect(effect);
		if (found != null)
			StatusEffects.Remove(found);
	}

	public void ClearStatusEffects()
	{
		StatusEffects.Clear();
	}

	/// <summary>Reads what CharacterHero.Serialize writes after its flag: a count, then each effect.</summary>
	public void LoadStatusEffects(EncryptedBinaryReader reader)
	{
		StatusEffects = new List<StatusEffect>();
		int count = reader.ReadInt();
		for (int i = 0; i < count; i++)
			StatusEffects.Add(StatusEffect.ApplyFromSource(this, reader));
	}

	public virtual float GetResistance(eStatusEffects effect)
	{
		return 0f;
	}

	/// <summary>Whether an effect lands: its chance, lowered by the resistance to it.</summary>
	public bool TryHit(StatusEffectEntry entry)
	{
		float chance = entry.Seconds * (1f - GetResistance(entry.Effect));
		return RandomUtil.RollChance(chance);
	}

	/// <summary>False when a cursed actor fails its action.</summary>
	public bool ConsumeCursedRoll()
	{
		return !HasStatusEffect(eStatusEffects.Cursed) || !RandomUtil.RollChance(CursedEffect.DefaultValue);
	}

	/// <summary>False when a concealed target evades the hit.</summary>
	public bool ConsumeConcealedRoll()
	{
		return !HasStatusEffect(eStatusEffects.Concealed) || !RandomUtil.RollChance(ConcealedEffect.DefaultValue);
	}
	#endregion

	#region Combat numbers
	public virtual int GetBaseAttack()
	{
		return 0;
	}

	public virtual int GetBaseDefense()
	{
		return 0;
	}

	/// <summary>Sum of the effects' damage-taken modifiers: scales the damage this character takes.</summary>
	public float GetDamageTakenModifier()
	{
		float sum = 0f;
		for (int i = 0; i < StatusEffects.Count; i++)
			sum += StatusEffects[i].GetDamageTakenModifier();
		return sum;
	}

	/// <summary>Sum of the effects' damage-dealt modifiers: scales the damage this character deals.</summary>
	public float GetDamageDealtModifier()
	{
		float sum = 0f;
		for (int i = 0; i < StatusEffects.Count; i++)
			sum += StatusEffects[i].GetDamageDealtModifier();
		return sum;
	}

	/// <summary>Base defence against physical hits, raised or lowered by the movement modifiers (Hard, Soft).</summary>
	public int GetTotalDefense()
	{
		float sum = 0f;
		for (int i = 0; i < StatusEffects.Count; i++)
			sum += StatusEffects[i].GetMovementModifier();
		return Mathf.Max(0, Globals.RoundToInt((1f + sum) * GetBaseDefense()));
	}

	/// <summary>Base defence against magical hits, raised or lowered by the accuracy modifiers (Witty, Dull).</summary>
	public int GetTotalAttack()
	{
		float sum = 0f;
		for (int i = 0; i < StatusEffects.Count; i++)
			sum += StatusEffects[i].GetAccuracyModifier();
		return Mathf.Max(0, Globals.RoundToInt((1f + sum) * GetBaseAttack()));
	}
	#endregion

	#region Frames
	public void PlayFrame(eAnimationFrames frame, bool loop = false)
	{
		if (SpriteSync != null && SpriteSync.IsPlaying())
			SpriteSync.Stop();
		if (Sprite != null && FrameSpriteIds != null)
			Sprite.spriteId = FrameSpriteIds[(int)frame];
	}

	public void PlayIdle(bool alternate)
	{
		PlayFrame(alternate ? eAnimationFrames.Idle2 : eAnimationFrames.Idle1, false);
	}

	public void PlayAttack()
	{
		PlayFrame(eAnimationFrames.AttackMelee, false);
	}

	public bool IsFlippedX()
	{
		return Sprite != null && Sprite.IsFlippedX();
	}

	public void SetColor(Color color)
	{
		if (Sprite != null)
			Sprite.color = color;
	}
	#endregion
}
