public class FistOnlyAchievement : Achievement
{
    public FistOnlyAchievement(int definitionId, EncryptedBinaryReader achievementData) : base(definitionId, achievementData)
    {
    }
    public override bool CheckValueEquals(int heroesAlive)
    {
        // A value of 0 or more means the final battle was won; every hero must have fought with
        // nothing but fists in hand.
        if (heroesAlive < 0 || !GameSession.HasValidParty())
        {
            return false;
        }
        foreach (Hero hero in GameSession.CurrentSave.Heroes)
        {
            foreach (ActiveItem item in hero._activeItems)
            {
                if (item != null && item.ActiveClass != ItemActiveDatabase.eItemActiveClasses.Unique_Fist)
                {
                    return false;
                }
            }
        }
        return true;
    }
}
