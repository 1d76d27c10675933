/*
 * Keeps a frame animation in step with an outside Timer instead of running its own. Refresh(Timer,
 * ...) takes the shared timer and rebuilds the frame list. Update then moves one frame each time
 * the timer's IsForward value flips while it runs, so several sprites stepped by one timer stay in
 * step. The empty Start replaces the base one, so nothing starts on its own, and Refresh(Timer,
 * ...) must be called before Update reads FrameTimer.
 */
using UnityEngine;
using System;
using Extensions;

public class Animation2DSync : Animation2D
{
    bool m_Running;
    int m_CurrentFrame;
    bool m_LastActiveState;

	/***************************************/
	/***************************************/
    void Start()
    {
    }
	/***************************************/

	/***************************************/
	/***************************************/
    public void Refresh(Timer tim, string myspritename = "", tk2dSpriteCollectionData newcollectiondata = null)
    {
        // Starting at -1 makes the first step land on frame 0.
        m_CurrentFrame = -1;
        m_LastActiveState = false;
        Sprite = this.GetComponent<tk2dSprite>();
        if (newcollectiondata != null) {
            Sprite.SetSprite(newcollectiondata, 0);
        }
        try {
            if (myspritename.Length > 0) {
                // A name with no "_", or whose last part does not start with a digit, gets "_1"
                // added. For example, "Hero_Idle" becomes "Hero_Idle_1", while "Hero_Idle_3" is
                // kept. Any exception in this block is swallowed, leaving the earlier prefix and
                // frames, but the timer is still taken.
                if (!myspritename.Contains("_") || (!char.IsDigit(myspritename.Split('_').Last()[0]))) {
                    myspritename += "_1";
                }
                Sprite.SetSprite(myspritename);
            }
            FramePrefix = Sprite.CurrentSprite.name;
            // The prefix here always ends at the last underscore, whatever v_SpriteFrameSeparator
            // holds.
            FramePrefix = FramePrefix.Substring(0, FramePrefix.LastIndexOf('_')) + "_";
            BuildFrameList();
        } catch (Exception) {
        }
        FrameTimer = tim;
        m_Running = true;
    }
	/***************************************/

	/***************************************/
    protected override void Update()
    {
        // Advances only when IsForward differs from the last value seen, so each flip is one
        // frame. With three frames the index goes -1, 0, 1, 2, 0 and wraps at the list length.
        if ((m_Running) && (FrameTimer.IsRunning()) && FrameTimer.IsForward() != m_LastActiveState) {
            m_LastActiveState = FrameTimer.IsForward();
            ++m_CurrentFrame;
            Globals.ClampNonNegative(ref m_CurrentFrame);
            if (m_CurrentFrame >= FrameIds.Count) {
                m_CurrentFrame = 0;
            }

            Sprite.spriteId = FrameIds[m_CurrentFrame];
        }
    }
	/***************************************/

	/***************************************/
    public override void Stop()
    {
        // Only stops following the shared timer; the timer itself is not paused, because other
        // sprites may use it.
        Sprite.spriteId = FrameIds[0];
        m_CurrentFrame = -1;
        m_Running = false;
        m_LastActiveState = false;
    }
	/***************************************/

	/***************************************/
    public override void Play()
    {
        // Starts following again from the first frame. The next IsForward flip to true moves to
        // frame 0.
        Sprite.spriteId = FrameIds[0];
        m_CurrentFrame = -1;
        m_Running = true;
        m_LastActiveState = false;
    }
	/***************************************/

	/***************************************/
    public void SetVisibleColor(bool run, Color c)
    {
        this.Activate();
        // When run is true the frame counter is kept; when it is false, Stop resets it.
        if (run) {
            m_Running = true;
        } else {
            Stop();
        }
        SetColor(c);
    }
	/***************************************/

	/***************************************/
    public override bool IsPlaying()
    {
        return m_Running && FrameTimer.IsRunning();
    }
	/***************************************/
}
