/*
 * Repeatedly shows the animation once, at a random spot, after a random hidden delay. The cycle is
 * a small state machine run after the base Update: Delaying waits for the delay timer, and Showing
 * waits until playback ends before starting the next delay. Hidden does nothing until
 * StartRandomDelay is called.
 */
using UnityEngine;
using Extensions;

public class Animation2DRandom : Animation2D
{
    public float v_DelayMax;
    public Vector2 v_SpawnBoundsTopLeft;
    public Vector2 v_SpawnBoundsBottomRight;
    enum RandomState
    {
        Hidden, Delaying, Showing
    }
    RandomState m_RandomMode;
    Timer m_DelayTimer;

	/***************************************/
	/***************************************/
	/***************************************/
    public void StartRandomDelay()
    {
		Refresh();
        if (m_DelayTimer == null) {
            // The delay timer is created on first use; its length is set again on each Play.
            m_DelayTimer = new Timer(Timer.eTimerModes.Once, 1f, v_RunDuringPause);
        }
        // If v_DelayMax is zero or less, the delay is skipped and the animation shows at once.
        if (v_DelayMax > 0) {
            m_RandomMode = RandomState.Delaying;
            SetAlpha(0);
            Stop();
            // The delay is a random value between 0.1 and v_DelayMax.
            m_DelayTimer.Play(RandomUtil.RandomFloatInRange(0.1f, v_DelayMax), 0f);
        } else {
            InvisibleStartComplete();
        }
    }
	/***************************************/

	/***************************************/
    public void ResetRandom()
    {
		Refresh();
        m_RandomMode = RandomState.Hidden;
        // The frame timer is stopped before the base Stop, so the Hidden state keeps nothing
        // running.
        FrameTimer.Stop();
        Stop();
        SetAlpha(0);
    }
	/***************************************/

	/***************************************/
    void InvisibleStartComplete()
    {
        SetAlpha(1);
        Sprite.spriteId = FrameIds[0];
        // Each axis uses its own random fraction between the two bound corners, so the spot can be
        // anywhere in the rectangle.
        this.SetLocalX(Globals.Lerp(v_SpawnBoundsTopLeft.x, v_SpawnBoundsBottomRight.x, RandomUtil.RandomFloatInRange(0f, 1f)));
        this.SetLocalY(Globals.Lerp(v_SpawnBoundsTopLeft.y, v_SpawnBoundsBottomRight.y, RandomUtil.RandomFloatInRange(0f, 1f)));
        m_DelayTimer.Stop();
        m_RandomMode = RandomState.Showing;
        PlayOnce();
    }
	/***************************************/

	/***************************************/
    protected override void Update()
    {
        // Frames advance first; the state check then sees this frame's playback state.
        base.Update();
        switch (m_RandomMode) {
            case RandomState.Delaying:
                if (m_DelayTimer.IsComplete()) {
                    InvisibleStartComplete();
                }
                break;
            case RandomState.Showing:
                // When the play-once run has finished, a new hidden delay starts, which keeps the
                // loop going.
                if (!IsPlaying()) {
                    StartRandomDelay();
                }
                break;
        }
    }
}
