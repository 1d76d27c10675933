/// <summary>
/// Reads an event and an option index from the definition, and CheckEventCount passes only on a
/// call that reports both.
/// </summary>
public class OverlandEventOptionAchievement : Achievement
{
    private EventCatalog.eEvents requiredEvent;
    private int requiredOption = -1;
    public OverlandEventOptionAchievement(int definitionId, EncryptedBinaryReader achievementData) : base(definitionId, achievementData)
    {
        // Value 0 is parsed into the event by name, while value 1 is read as an int.
        requiredEvent = Globals.ParseEnum<EventCatalog.eEvents>(GetValue(0));
        requiredOption = GetIntValue(1);
    }
    public override bool CheckEventCount(EventCatalog.eEvents eventId, int data)
    {
        // Passes when the stored option of the stored event is chosen.
        return eventId == requiredEvent && data == requiredOption;
    }
}
