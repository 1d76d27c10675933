public class DefeatCountAchievement : Achievement
{
    private int numRequiredDefeats = -1;
    public DefeatCountAchievement(int definitionId, EncryptedBinaryReader achievementData) : base(definitionId, achievementData)
    {
        numRequiredDefeats = GetIntValue();
    }
    public override bool CheckCampaignId(int graveCount)
    {
        // The graveyard reports how many runs ended in defeat; the count is kept in the progress
        // file so the progress bar can show it.
        AchievementManager.BonusCounter = graveCount;
        SaveManager.SaveProgress();
        return graveCount >= numRequiredDefeats;
    }
    public override bool HasProgress()
    {
        return true;
    }
    public override int GetProgress()
    {
        return Globals.ClampInt(AchievementManager.BonusCounter, 0, numRequiredDefeats);
    }
    public override int GetMaxProgress()
    {
        return numRequiredDefeats;
    }
}
