/// <summary>
/// Counts every hero class below COUNT that AchievementManager reports unlocked, and CheckFlag
/// passes once that count reaches the number read from the definition.
/// </summary>
public class HeroesUnlockedAchievement : Achievement
{
    private int numRequiredHeroes = -1;
    public HeroesUnlockedAchievement(int definitionId, EncryptedBinaryReader achievementData) : base(definitionId, achievementData)
    {
        numRequiredHeroes = GetIntValue();
    }
    public override bool CheckFlag()
    {
        int unlocked = 0;
        for (int i = 0; i < (int)HeroDatabase.eHeroesClasses.COUNT; i++)
        {
            if (AchievementManager.IsHeroUnlocked((HeroDatabase.eHeroesClasses)i))
            {
                unlocked++;
            }
        }
        // A stored number of zero or less passes with nothing unlocked.
        return unlocked >= numRequiredHeroes;
    }
}
