/// <summary>
/// Tracks four Enigmus events in the shared AchievementManager.ActiveEvents set. Each event is
/// recorded only when reported with its own value: 2 for A and D, 1 for B, 0 for C. It is then
/// added once and saved straight away. The check passes once all four are in the set, and progress
/// counts how many of the four are there.
/// </summary>
public class EnigmusAchievement : Achievement
{
    public EnigmusAchievement(int definitionId, EncryptedBinaryReader achievementData) : base(definitionId, achievementData)
    {
    }
    public override bool CheckEventCount(EventCatalog.eEvents requiredEnigmaEvent, int data)
    {
        // Events other than these four skip the switch but still reach the all-four test below.
        switch (requiredEnigmaEvent)
        {
            case EventCatalog.eEvents.EnigmusA:
                if (data == 2 && !AchievementManager.ActiveEvents.Contains(requiredEnigmaEvent))
                {
                    AchievementManager.ActiveEvents.Add(requiredEnigmaEvent);
                    // Saving runs only on the first add, because the Contains guard skips repeats.
                    SaveManager.SaveProgress();
                }
                break;
            case EventCatalog.eEvents.EnigmusB:
                if (data == 1 && !AchievementManager.ActiveEvents.Contains(requiredEnigmaEvent))
                {
                    AchievementManager.ActiveEvents.Add(requiredEnigmaEvent);
                    SaveManager.SaveProgress();
                }
                break;
            case EventCatalog.eEvents.EnigmusC:
                if (data == 0 && !AchievementManager.ActiveEvents.Contains(requiredEnigmaEvent))
                {
                    AchievementManager.ActiveEvents.Add(requiredEnigmaEvent);
                    SaveManager.SaveProgress();
                }
                break;
            case EventCatalog.eEvents.EnigmusD:
                if (data == 2 && !AchievementManager.ActiveEvents.Contains(requiredEnigmaEvent))
                {
                    AchievementManager.ActiveEvents.Add(requiredEnigmaEvent);
                    SaveManager.SaveProgress();
                }
                break;

        }
        // Returns true on any later call once all four are stored, even if this call's event is
        // unrelated or its value was wrong.
        if (AchievementManager.ActiveEvents.Contains(EventCatalog.eEvents.EnigmusA) && AchievementManager.ActiveEvents.Contains(EventCatalog.eEvents.EnigmusB) &&
            AchievementManager.ActiveEvents.Contains(EventCatalog.eEvents.EnigmusC) && AchievementManager.ActiveEvents.Contains(EventCatalog.eEvents.EnigmusD))
        {
            return true;
        }
        return false;
    }
    public override bool HasProgress()
    {
        return true;
    }
    public override int GetProgress()
    {
        // With A and C stored, progress is 2 of 4.
        int total = 0;
        if (AchievementManager.ActiveEvents.Contains(EventCatalog.eEvents.EnigmusA))
        {
            total++;
        }
        if (AchievementManager.ActiveEvents.Contains(EventCatalog.eEvents.EnigmusB))
        {
            total++;
        }
        if (AchievementManager.ActiveEvents.Contains(EventCatalog.eEvents.EnigmusC))
        {
            total++;
        }
        if (AchievementManager.ActiveEvents.Contains(EventCatalog.eEvents.EnigmusD))
        {
            total++;
        }
        return total;
    }
    public override int GetMaxProgress()
    {
        return 4;
    }
}
