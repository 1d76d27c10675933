/// <summary>
/// Passes only when the given value equals the requirement exactly; with a requirement of 5, the
/// value 5 passes and both 4 and 6 fail.
/// </summary>
public class ValueEqualsAchievement : Achievement
{
    private int numRequiredSandboxEnemies = -1;
    public ValueEqualsAchievement(int definitionId, EncryptedBinaryReader achievementData) : base(definitionId, achievementData)
    {
        numRequiredSandboxEnemies = GetIntValue();
    }
    public override bool CheckValueEquals(int level)
    {
        if (level == numRequiredSandboxEnemies)
        {
            return true;
        }
        return false;
    }
}
