/*
 * Builds and animates the credits screen: BuildScreen assembles the credits text, places the
 * heroes in a shuffled order and starts a one-shot wait timer. UpdateScreen then alternates
 * between waiting on that timer and moving the heroes to a newly shuffled order, while scrolling
 * the credits upward and wrapping them back to the start. mHeroPositions is the shared state:
 * entry i is the slot in kHeroPositionX that hero i uses.
 */
using Extensions;
using UnityEngine;

// This class manages the Credits screen.
//
public class Credits : ScreenBase
{
	#region Constants

	/// <summary>
	/// Three horizontal slots, one per hero. v_Heroes must hold exactly three heroes, because the
	/// loops index mHeroPositions by hero and UpdateScreen reads heroes 0 to 2.
	/// </summary>
	private static readonly float[] kHeroPositionX = new float[] { -50.0f, 0.0f, 50.0f };
	private static readonly float kWaitingHipTime = 2.5f;
	private static readonly float kHeroDelay = 0.5f;
	private static readonly float kScrollSpeed = 15.0f;
	private static readonly float kScrollToBottom = 15.0f;
	/// <summary>
	/// Scrolling from 15 up to 770 at 15 units per second takes about 50 seconds before the credits
	/// wrap.
	/// </summary>
	private static readonly float kScrollYMax = 770.0f;
	
	#endregion

	#region Script Parameters
	
	public BehaviorMove[] v_Heroes;
	public tk2dTextMesh v_TextMesh_Title;
	public tk2dTextMesh v_TextMesh_Credits;
	public tk2dTextMesh v_TextMesh_Copyright;
	public Transform v_Scrolling;

	#endregion

	#region Fields

	private Timer mTimer;

	// Hero display order.
	private int[] mHeroPositions = { 0, 1, 2 };

	#endregion
	
	#region Inherited
	
	protected override void BuildScreen()
	{
		// Start playing the Credits screen music.
		AudioControlInstance.PlayMusic(AudioControl.eMusicTracks.Screen_Party);
		
		v_TextMesh_Copyright.SetText(LocalizeKey(TextKey.Credits_Copyright));
		v_TextMesh_Title.SetText(GameSession.GameTitle);
		
		v_TextMesh_Credits.text = string.Empty;
		
		v_TextMesh_Credits.text += LocalizeKey(TextKey.Credits_TheZenbevo1);
		v_TextMesh_Credits.text += LocalizeKey(TextKey.Credits_TheZenbevo2);
		v_TextMesh_Credits.text += LocalizeKey(TextKey.Credits_TheZenbevo3);
		
		// Seven blank lines separate each group of credits inside the single text mesh.
		v_TextMesh_Credits.text += "\n\n\n\n\n\n\n";
		v_TextMesh_Credits.text += LocalizeKey(TextKey.Credits_Selrania1);
		v_TextMesh_Credits.text += LocalizeKey(TextKey.Credits_Selrania2);
		v_TextMesh_Credits.text += "\n\n\n\n\n\n\n";
		v_TextMesh_Credits.text += LocalizeKey(TextKey.Credits_Closing);
		
		v_TextMesh_Credits.Commit();
		
		v_Scrolling.SetLocalY(kScrollToBottom);
		
		foreach(BehaviorMove idHero in v_Heroes)
		{
			idHero.SetFlipSprite(false);
		}
		
		ShuffleHeroPositions();
		MoveHeroesOffScreen();
		
		mTimer = new Timer(Timer.eTimerModes.Once, kWaitingHipTime, false);
		mTimer.Restart();
	}
	
	protected override void UpdateScreen()
	{
		// Once the wait ends, pick a different order and call MoveTo on each hero with its new
		// slot and kHeroDelay.
		if (mTimer.IsComplete())
		{
			ShuffleHeroPositions();
		
			mTimer.Stop();
			
			for(int i = 0; i < v_Heroes.Length; i++)
			{
				v_Heroes[i].MoveTo(kHeroPositionX[mHeroPositions[i]], kHeroDelay);
			}
		}

		// When the timer is stopped and no hero is moving, each hero is set to its current slot
		// and the wait restarts, so the shuffle repeats every cycle.
		if (!mTimer.IsRunning() && !v_Heroes[0].IsMoving() && !v_Heroes[1].IsMoving() && !v_Heroes[2].IsMoving())
		{
			MoveHeroesOffScreen();
			
			mTimer.Restart();
		}
		
		v_Scrolling.localPosition = new Vector3(v_Scrolling.localPosition.x, v_Scrolling.localPosition.y + kScrollSpeed * Time.smoothDeltaTime, v_Scrolling.localPosition.z);
		
		// Scroll back to the start once we reach the end
		if (v_Scrolling.localPosition.y >= kScrollYMax) v_Scrolling.SetLocalY(kScrollToBottom);
	}
	
	#endregion

	#region Utility Functions

	private void ShuffleHeroPositions()
	{
		// The old order is copied so the loop can compare against it. With three distinct values
		// there are five other orders, and shuffling repeats until one of them comes up.
		int[] prevHeroPositions = new int[] { mHeroPositions[0], mHeroPositions[1], mHeroPositions[2] };
		
		do
		{
			mHeroPositions.ShuffleWithUnityRandom();
		} while (mHeroPositions.ContentEquals(prevHeroPositions));
		
	}

	private void MoveHeroesOffScreen()
	{
		for (int i = 0; i < v_Heroes.Length; i++)
		{
			v_Heroes[i].SetLocalX(kHeroPositionX[mHeroPositions[i]]);
		}
	}
	
	#endregion

	#region Callbacks
	
	private void EventButtonBack()
	{
		// Switch to the title screen.
		ChangeScene(eScenes.eSceneTitleMenu, false, Fading.eFadingColors.Black, 0f);
	}

	#endregion

	#region Inherited Events

	public override void EventSystemButtonBack()
	{	
		EventButtonBack();
	}

	#endregion
}
