public class BarkeeperAchievement : Achievement
{
    public BarkeeperAchievement(int definitionId, EncryptedBinaryReader achievementData) : base(definitionId, achievementData)
    {
    }
    public override bool CheckHeroRoster()
    {
        // Raised once the barkeeper has told every one of his stories.
        return true;
    }
}
