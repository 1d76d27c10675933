/// <summary>
/// Passes the hero-level check when any hero's max health is at or above the single requirement
/// value.
/// </summary>
public class HeroLevelAchievement : Achievement
{
    private int numRequiredChores = -1;
    public HeroLevelAchievement(int definitionId, EncryptedBinaryReader achievementData) : base(definitionId, achievementData)
    {
        numRequiredChores = GetIntValue();
    }
    public override bool CheckHeroLevels(CharacterHero[] data)
    {
        // An empty array returns false; the first hero that qualifies ends the loop.
        foreach (CharacterHero achievementHeroData in data)
        {
            if (achievementHeroData.GetMaxHealth() >= numRequiredChores)
            {
                return true;
            }
        }
        return false;
    }
}
