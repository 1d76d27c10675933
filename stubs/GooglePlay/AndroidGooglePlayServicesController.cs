// Stand-in for the Google Play Games sign-in service. It is never initialised, so every call the
// game guards with Initialized is skipped; nothing here signs in or reaches a server.
public class AndroidGooglePlayServicesController
{
	public static bool Initialized = false;
	public static AndroidGooglePlayServicesController Instance = null;
	/// <summary>Kept in the settings file by SaveManager.</summary>
	public static int PlayServiceSetting = 0;

	public void ConnectGooglePlayServices() { }
	public bool IsGooglePlayServicesConnected() { return false; }
	public void ToggleGooglePlayServicesConnection(ref bool sendCommand) { sendCommand = false; }
	public void DisplayAchievements() { }
	public void UnlockAchievement(int id) { }
}
