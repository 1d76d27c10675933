public class CampaignProgressAchievement : Achievement
{
    private int tallyIndex = -1;
    private int numRequiredEncounters = -1;
    public CampaignProgressAchievement(int definitionId, EncryptedBinaryReader achievementData) : base(definitionId, achievementData)
    {
        // Requirement is 1-based; 1 selects Tallies[0], and 0 would index -1 and throw.
        tallyIndex = GetIntValue(0) - 1;
        numRequiredEncounters = GetIntValue(1);
    }
    public override bool CheckCampaignProgress()
    {
        if (GameSession.CurrentSave.Tallies[tallyIndex] >= numRequiredEncounters)
        {
            return true;
        }
        return false;
    }
}
