public class DungeonCountAchievement : Achievement
{
    private int numRequiredDungeons = -1;
    public DungeonCountAchievement(int definitionId, EncryptedBinaryReader achievementData) : base(definitionId, achievementData)
    {
        numRequiredDungeons = GetIntValue();
    }
    public override bool CheckNpcs()
    {
        // Counts the quests turned in during this campaign; each finished dungeon adds its NPC.
        return GameSession.HasValidParty() && GameSession.CurrentSave.Npcs.Count >= numRequiredDungeons;
    }
}
