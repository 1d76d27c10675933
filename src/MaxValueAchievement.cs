/// <summary>
/// Passes when the given value is at or below the requirement; with a requirement of 3, values 3, 2
/// and lower pass and 4 fails.
/// </summary>
public class MaxValueAchievement : Achievement
{
    private int numRequiredStones = -1;
    public MaxValueAchievement(int definitionId, EncryptedBinaryReader achievementData) : base(definitionId, achievementData)
    {
        numRequiredStones = GetIntValue();
    }
    public override bool CheckValueAtMost(int level)
    {
        if (level <= numRequiredStones)
        {
            return true;
        }
        return false;
    }
}
