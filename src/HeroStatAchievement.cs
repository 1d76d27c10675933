/// <summary>
/// Passes the hero-stat check when PotionsUsed in the current save has reached the single
/// requirement value.
/// </summary>
public class HeroStatAchievement : Achievement
{
    private int requiredValue = -1;
    public HeroStatAchievement(int definitionId, EncryptedBinaryReader achievementData) : base(definitionId, achievementData)
    {
        requiredValue = GetIntValue();
    }
    public override bool CheckHeroStat()
    {
        if (GameSession.CurrentSave.PotionsUsed >= requiredValue)
        {
            return true;
        }
        return false;
    }
}
