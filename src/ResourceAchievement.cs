/// <summary>
/// Passes the resource check when Revives in the current save has reached the single requirement
/// value.
/// </summary>
public class ResourceAchievement : Achievement
{
    private int requiredValue = -1;
    public ResourceAchievement(int definitionId, EncryptedBinaryReader achievementData) : base(definitionId, achievementData)
    {
        requiredValue = GetIntValue();
    }
    public override bool CheckResource()
    {
        if (GameSession.CurrentSave.Revives >= requiredValue)
        {
            return true;
        }
        return false;
    }
}
