/// <summary>
/// Remembers which quest of an NPC's profile, by index, was tied to which dungeon, and resolves
/// that index back to quest data through NpcRegistry.
/// </summary>
public class QuestRecord
{
    public NpcRegistry.NpcKind NpcType;
    private int m_iCA;
    public DungeonRegistry.eDungeons Dungeon;

    public QuestRecord(NpcProfile _Profile, int _Index, DungeonRegistry.eDungeons _Dungeon)
    {
        NpcType = _Profile.Kind;
        m_iCA = _Index;
        Dungeon = _Dungeon;
    }

    public QuestRecord(EncryptedBinaryReader _Packer)
    {
        NpcType = _Packer.ReadEnum<NpcRegistry.NpcKind>();
        Dungeon = _Packer.ReadEnum<DungeonRegistry.eDungeons>();
        // The stored order is kind, dungeon, then index, which differs from the constructor's
        // argument order. It must match Serialize.
        m_iCA = _Packer.ReadInt();
    }

    public void Serialize(EncryptedFileWriter _Packer)
    {
        _Packer.Write(NpcType);
        _Packer.Write(Dungeon);
        _Packer.Write(m_iCA);
    }

    public DungeonInfo2 GetQuestData()
    {
        return NpcRegistry.GetProfile(NpcType).GetQuest(m_iCA);
    }
}
