public class CasinoAchievement : Achievement
{
    public CasinoAchievement(int definitionId, EncryptedBinaryReader achievementData) : base(definitionId, achievementData)
    {
    }
    public override bool CheckHeroCount()
    {
        // Raised once the casino's story has been told in town.
        return true;
    }
}
