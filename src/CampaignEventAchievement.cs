/// <summary>
/// Passes the NPC check when the final battle can start, total knockouts exactly equal the first
/// requirement, and the current campaign is at or past the one named by the second requirement.
/// </summary>
public class CampaignEventAchievement : Achievement
{
    private CampaignSave.eCampaigns requiredCampaign;
    private int requiredValue = -1;
    public CampaignEventAchievement(int definitionId, EncryptedBinaryReader achievementData) : base(definitionId, achievementData)
    {
        requiredValue = GetIntValue(0);
        // The second requirement is 1-based, so 1 maps to enum value 0.
        requiredCampaign = (CampaignSave.eCampaigns)(GetIntValue(1) - 1);
    }
    public override bool CheckNpcs()
    {
        if (GameSession.CanStartFinalBattle() && GameSession.CurrentSave.GetTotalKnockouts() == requiredValue && GameSession.CurrentSave.CurrentCampaign >= requiredCampaign)
        {
            return true;
        }
        return false;
    }
}
