/*
 * Plays a door's open and close frame sequences on an Animation2D, along with the matching menu
 * sounds, and tracks whether the door is open. The close sound is delayed: Close restarts a 0.45
 * second one-shot timer, and Update plays the sound when the timer completes. Update then stops
 * the timer so the sound plays only once.
 */
using UnityEngine;

public class Door : MonoBehaviour {

    #region Public Var
    public Animation2D v_Animation2D;
    #endregion

    #region Private Var
    private bool v_IsOpen;

    private Timer v_Timer_Close;
    #endregion

    #region Mono
    private void Start() {
        Init();
    }

    /// <summary>
    /// Open and Close call this too, so they work even if called before Start. The timer is created
    /// only once.
    /// </summary>
    private void Init() {
        v_Animation2D.v_Tick = Globals.Quarter;
        v_Animation2D.v_Autostart = false;
        v_Animation2D.v_HasOutline = false;

        if (v_Timer_Close == null) {
            v_Timer_Close = new Timer(Timer.eTimerModes.Once, 0.45f, false);
        }
    }

    private void Update() {
        if (v_Timer_Close.IsComplete()) {
            v_Timer_Close.Stop();

            ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.DoorClose);
        }
    }
    #endregion

    #region Behaviour
    public void Open() {
        Init();

        v_Animation2D.v_Frames = "1,2,3";
        v_Animation2D.Refresh(true, string.Empty, false);
        v_Animation2D.PlayOnce();

        ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.DoorOpen);

        v_IsOpen = true;
    }

    public void Close() {
        // Returns early when the door is already shut, so no reversed animation or close sound
        // plays.
        if (!IsOpen()) {
            return;
        }

        Init();

        v_Animation2D.v_Frames = "3,2,1";
        v_Animation2D.Refresh(true, string.Empty, false);
        v_Animation2D.PlayOnce();

        v_Timer_Close.Restart();

        v_IsOpen = false;
    }

    public bool IsOpen() {
        return v_IsOpen;
    }

    public bool IsAnimationPlaying() {
        return v_Animation2D.IsPlaying();
    }
    #endregion
}
