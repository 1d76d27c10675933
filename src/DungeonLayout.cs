/// <summary>
/// Picks and stores a room order for one dungeon. Slot 0 is always group 0, slots 1 to 6 hold
/// shuffled group indices, and GetRoom maps a difficulty onto that order or onto the boss group.
/// The seven-entry order is saved and reloaded, so a run keeps its layout.
/// </summary>
public class DungeonLayout
{
    #region Fields
    public DungeonRegistry.eDungeons Dungeon;
    public System.Collections.Generic.List<int> RoomOrder;
    #endregion


    #region CONSTRUCTOR
    public DungeonLayout(DungeonRegistry.eDungeons dungeonLevel)
    {
        this.Dungeon = dungeonLevel;
        System.Collections.Generic.List<int> rands = new System.Collections.Generic.List<int>();

        // Collects indices 1..Count-1 so group 0 stays first. The loop below reads rands[1]
        // through rands[6], so the dungeon needs at least eight groups.
        for (int i = 1; i < GetDungeonData().Groups.Count; i++)
        {
            rands.Add(i);
        }
        Extensions.GeneralExtensions.Shuffle<int>(rands);

        RoomOrder = new System.Collections.Generic.List<int>();
        RoomOrder.Add(0);
        for (int j = 1; j < 7; j++)
        {
            RoomOrder.Add(rands[j]);
        }
    }

    public DungeonLayout(EncryptedBinaryReader saveData)
    {
        Dungeon = saveData.ReadEnum<DungeonRegistry.eDungeons>();
        RoomOrder = new System.Collections.Generic.List<int>();
        for (int i = 0; i < 7; i++)
        {
            RoomOrder.Add(saveData.ReadInt());
        }
    }

    #endregion

    public void Serialize(EncryptedFileWriter op)
    {
        op.Write(this.Dungeon);
        for (int i = 0; i < RoomOrder.Count; i++)
        {
            op.Write(RoomOrder[i]);
        }
    }

    public DungeonInfo GetDungeonData()
    {
        return (DungeonRegistry.GetDungeon(Dungeon));
    }

    public EnemyGroup GetRoom(Difficulty difficulty)
    {

        if (difficulty == Difficulty.Boss)
        {
            return (GetDungeonData().BossGroup);
        }
        else
        {
            // Non-boss difficulties index RoomOrder by their integer value, so that value must lie
            // in 0..6.
            return (GetDungeonData().Groups[RoomOrder[(int)difficulty]]);
        }
    }
}
