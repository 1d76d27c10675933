/// <summary>
/// Reads one monster id from the definition, and CheckEnemyList passes when any enemy in the given
/// list is of that kind.
/// </summary>
public class KillEnemyAchievement : Achievement
{
    private MonsterDatabase.MonsterId requiredEnemy = MonsterDatabase.MonsterId.None;
    public KillEnemyAchievement(int definitionId, EncryptedBinaryReader achievementData) : base(definitionId, achievementData)
    {
        // This replaces the None default, so None is left only if the definition stores it.
        requiredEnemy = GetValue<MonsterDatabase.MonsterId>();
    }
    public override bool CheckEnemyList(System.Collections.Generic.List<CharacterEnemy> data)
    {
        // Passes when one of the defeated enemies is the required monster.
        foreach (CharacterEnemy enemy in data)
        {
            if (enemy.Kind == requiredEnemy)
            {
                return true;
            }
        }
        // An empty list fails.
        return false;
    }
}
