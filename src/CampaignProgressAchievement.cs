/// <summary>
/// Passes the campaign-progress check when the selected Drinks entry has reached the second
/// requirement.
/// </summary>
public class CampaignProgressAchievement : Achievement
{
    private int drinkIndex = -1;
    private int numRequiredDrinks = -1;
    public CampaignProgressAchievement(int definitionId, EncryptedBinaryReader achievementData) : base(definitionId, achievementData)
    {
        // Requirement is 1-based; 1 selects Drinks[0], and 0 would index -1 and throw.
        drinkIndex = GetIntValue(0) - 1;
        numRequiredDrinks = GetIntValue(1);
    }
    public override bool CheckCampaignProgress()
    {
        // With requirements (2, 5), this passes once Drinks[1] is 5 or more.
        if (GameSession.CurrentSave.Drinks[drinkIndex] >= numRequiredDrinks)
        {
            return true;
        }
        return false;
    }
}
