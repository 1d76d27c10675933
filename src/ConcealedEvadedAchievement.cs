public class ConcealedEvadedAchievement : Achievement
{
    public ConcealedEvadedAchievement(int definitionId, EncryptedBinaryReader achievementData) : base(definitionId, achievementData)
    {
    }
    public override bool CheckAllEvents()
    {
        // The event is only raised when a hero evaded an attack, so any call passes.
        return true;
    }
}
