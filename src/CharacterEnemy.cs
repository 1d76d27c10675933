using UnityEngine;

/// <summary>
/// An enemy in battle, built from its MonsterDatabase entry. Its hit points come from the monster's
/// power scaled by GameBalance.DamageOutput; its attacks are the monster's hits.
/// </summary>
public class CharacterEnemy : Character
{
	public MonsterDatabase.MonsterId Kind;

	private CombatAction m_Data;
	private int m_Health;
	private int m_MaxHealth;
	/// <summary>True until the enemy is first hit by something other than the fist talisman.</summary>
	private bool m_Fresh;

	public void InitFromData(MonsterDatabase.MonsterId id)
	{
		Setup(id);
		m_MaxHealth = Mathf.Max(1, Globals.RoundToInt(m_Data.Power * GameBalance.DamageOutput));
		m_Health = m_MaxHealth;
		m_Fresh = true;
	}

	/// <summary>Reads what SaveState writes.</summary>
	public void InitFromReader(EncryptedBinaryReader reader)
	{
		Setup(reader.ReadEnum<MonsterDatabase.MonsterId>());
		m_MaxHealth = reader.ReadInt();
		m_Health = reader.ReadInt();
		m_Fresh = reader.ReadBool();
		LoadStatusEffects(reader);
	}

	public void SaveState(EncryptedFileWriter writer)
	{
		writer.Write(Kind);
		writer.Write(m_MaxHealth);
		writer.Write(m_Health);
		writer.Write(m_Fresh);
		writer.Write(StatusEffects.Count);
		for (int i = 0; i < StatusEffects.Count; i++)
			StatusEffects[i].Serialize(writer);
	}

	private void Setup(MonsterDatabase.MonsterId id)
	{
		Kind = id;
		m_Data = MonsterDatabase.GetMonster(id);
		name = id.ToString();
		Initialize(Faction.Enemy);
	}

	protected override void LoadFrameSprites()
	{
		// Enemy sprites are named "<MonsterId>_<n>"; the second idle frame is "_2".
		FrameSpriteIds = new int[8];
		for (int i = 0; i < FrameSpriteIds.Length; i++)
			FrameSpriteIds[i] = Sprite != null ? Sprite.GetSpriteIdByName(Kind.ToString() + (i == (int)eAnimationFrames.Idle2 ? "_2" : "_1")) : 0;
	}

	public CombatAction GetData()
	{
		return m_Data;
	}

	public override string GetName()
	{
		return m_Data.GetName();
	}

	public eElements GetElement()
	{
		return m_Data.Element;
	}

	public override bool IsBoss()
	{
		return Kind.ToString().Contains("_Boss_");
	}

	public override int GetHealth()
	{
		return m_Health;
	}

	public override int GetMaxHealth()
	{
		return m_MaxHealth;
	}

	public override void SetHealth(int value)
	{
		m_Health = value;
		ClampHealth();
	}

	/// <summary>Immune to the monster's listed status effects.</summary>
	public override float GetResistance(eStatusEffects effect)
	{
		return m_Data.StatusEffects.Contains(effect) ? 1f : 0f;
	}

	public void ClearFresh()
	{
		m_Fresh = false;
	}

	/// <summary>The attack this enemy uses now, one of its hits at random.</summary>
	public AttackInfo NextAttack()
	{
		return Extensions.GeneralExtensions.PickRandom(m_Data.Hits);
	}

	public AttackInfo GetAttack(int index)
	{
		return m_Data.Hits[index];
	}

	public int IndexOfAttack(AttackInfo attack)
	{
		return m_Data.Hits.IndexOf(attack);
	}
}
