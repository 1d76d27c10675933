/// <summary>
/// Passes the enemy-list check when the list holds three or more enemies; its requirements are
/// never read.
/// </summary>
public class EnemyCountAchievement : Achievement
{
    public EnemyCountAchievement(int definitionId, EncryptedBinaryReader achievementData) : base(definitionId, achievementData)
    {
    }
    public override bool CheckEnemyList(System.Collections.Generic.List<CharacterEnemy> data)
    {
        if (data.Count >= 3)
        {
            return true;
        }
        return false;
    }
}
