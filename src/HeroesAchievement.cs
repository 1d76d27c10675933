/// <summary>
/// Reads three hero classes from definition values 0 to 2, and CheckFlag passes only when a valid
/// party exists and the current save holds a hero of each of them.
/// </summary>
public class HeroesAchievement : Achievement
{
    public HeroesAchievement(int definitionId, EncryptedBinaryReader achievementData) : base(definitionId, achievementData)
    {
    }
    public override bool CheckFlag()
    {
        // Passes when the party holds all three required classes.
        if (!GameSession.HasValidParty())
        {
            return false;
        }
        for (int i = 0; i < 3; i++)
        {
            HeroDatabase.eHeroesClasses requiredClass = GetValue<HeroDatabase.eHeroesClasses>(i);
            // Each class searches the whole party, so if a class is stored twice, one hero of that
            // class satisfies both.
            if (!GameSession.CurrentSave.Heroes.Exists(hero => hero._class == requiredClass))
            {
                return false;
            }
        }
        return true;
    }
}
