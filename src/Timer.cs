/*
 * A frame-driven timer that advances on each UpdateEvents.OnUpdate and reacts at the end of each
 * cycle according to its mode. The mode decides whether the timer stops, flips direction, counts
 * iterations or fires callbacks. Each instance subscribes in its constructor and starts stopped.
 * Restart, Play or Resume must set it running. Callers read progress, direction or a shaped value
 * after each update.
 */
using UnityEngine;
using System.Collections.Generic;

public class Timer
{
    public enum eTimerModes
    {
        Once,
        Toggle,
        ToggleCountdown,
        ToggleAsymmetric,
        Iterate,
        IterateOnce,
        Triangle,
        Sinus,
        Continuous,
    }

    /// <summary>
    /// The current mode, which can be changed by SetMode while the timer runs.
    /// </summary>
    eTimerModes m_tTimerMode;
    
    float m_fTimer;
    float m_fTime;
    float m_fPercent = 0.0f;
    /// <summary>
    /// The shaped output, set only in Triangle and Sinus modes.
    /// </summary>
    float m_fTriangle;
    bool m_bStart;

    /// <summary>
    /// The direction flag: true at start, and flipped at each cycle end by the toggling, Triangle
    /// and Sinus modes.
    /// </summary>
    bool m_bMode;
    int m_iIterator;

    int m_iToggleCounter = 0;

    bool m_bIgnorePause;

    int m_iToggleCountdown = 0;
    int m_iToggleCountdownMax = 1;

    public delegate void TimerCallback();
    List<TimerCallback> m_tTimerEvents;

    float[] m_fTimeAsym = new float[2];

    public Timer(eTimerModes tMode, float fTime = 1.0f, bool bNoPauseTimer = false)
    {
        m_tTimerMode = tMode;

        m_fTime = fTime;
        m_bStart = false;
        m_bMode = true;

        m_fTimer = 0.0f;
        m_fPercent = 0.0f;
        m_fTriangle = 0.0f;

        m_bIgnorePause = bNoPauseTimer;

        m_iToggleCountdown = 0;
        m_iToggleCountdownMax = 1;

        m_tTimerEvents = new List<TimerCallback>();
        // No unsubscribe is shown, so each instance stays on the event until
        // UpdateEvents.ClearUpdateHandlers clears it.
        UpdateEvents.OnUpdate += this.Update;
    }

    public void SetMode(eTimerModes tMode, int toggleCount = 1)
    {
        m_tTimerMode = tMode;

        // The count is used only by ToggleCountdown.
        m_iToggleCountdownMax = toggleCount;
    }
    public void SetIgnorePause(bool bNoPauseTimer)
    {
        m_bIgnorePause = bNoPauseTimer;
    }
    public void AddCallback(TimerCallback tEvent)
    {
        m_tTimerEvents.Add(tEvent);
    }
    public void SetIterations(int iNumIterations)
    {
        m_iIterator = iNumIterations;
    }
    public void SetDuration(float fNewTime)
    {
        m_fTime = fNewTime;
    }
    public void SetAsymmetricDurations(float fNewTimeA, float fNewTimeB)
    {
        m_fTimeAsym[0] = fNewTimeA;
        m_fTimeAsym[1] = fNewTimeB;
    }

    public void Restart()
    {
        m_fTimer = 0.0f;
        m_fPercent = 0.0f;
        m_fTriangle = 0.0f;
        m_bStart = true;
        m_bMode = true;
        m_iToggleCounter = 0;
        m_iToggleCountdown = 0;
    }
    public void Play(float fNewTime, float fTimerStartPercent = 0.0f)
    {
        if (fNewTime > 0.0f)
        {
            SetDuration(fNewTime);
            Restart();
        }
        else
        {
            // A non-positive duration leaves the timer stopped and already complete, with the old
            // duration kept.
            m_fTimer = 0.0f;
            m_fPercent = 1.0f;
            m_fTriangle = 0.0f;
            m_bStart = false;
            m_bMode = true;
            m_iToggleCounter = 0;
            m_iToggleCountdown = 0;
        }

        // For example, with a duration of 2 and a start percent of 0.25, the elapsed time becomes
        // 0.5.
        if (fTimerStartPercent > 0.0f)
        {
            m_fPercent = fTimerStartPercent;
            m_fTimer = m_fTime * fTimerStartPercent;
        }
    }

    public void Resume()
    {
        m_bStart = true;
    }
    public void Pause()
    {
        m_bStart = false;
    }

    public void Stop()
    {
        m_fTimer = 0.0f;
        m_fPercent = 0.0f;
        m_fTriangle = 0.0f;
        m_bStart = false;
        m_bMode = true;
        m_iToggleCounter = 0;
        m_iToggleCountdown = 0;
    }

    public void Update()
    {
        if (m_bStart == false)
            return;

        // Paused frames are skipped unless the timer ignores pause, and they don't count toward
        // elapsed time.
        if (Globals.pPause == true && m_bIgnorePause == false)
            return;

        m_fTimer += Time.smoothDeltaTime;
        // Progress is computed before any wrap and clamped, so on a frame that ends a cycle it
        // reads 1 unless the mode resets it.
        m_fPercent = Mathf.Clamp01(m_fTimer / m_fTime);

        // The loop handles frames longer than a cycle: with a duration of 0.1 and a delta of 0.25,
        // two cycle ends run and 0.05 stays on the timer.
        while (m_bStart && m_fTimer >= m_fTime)
        {
            m_fTimer -= m_fTime;

            switch (m_tTimerMode)
            {
                // Stops at end of cycle
                case eTimerModes.Once:
                    m_bStart = false;
                    TimerFinished();
                    break;

                // Toggles between start-value and finish-value,
                // with each value lasting one cycle
                case eTimerModes.Toggle:
                    m_bMode = !m_bMode;
                    break;

                // The timer stops after m_iToggleCountdownMax round trips: with a max of 2 it runs
                // four cycles, ending with direction false and progress 1.
                case eTimerModes.ToggleCountdown:
                    m_bMode = !m_bMode;
                    if (m_bMode == true)
                    {
                        m_iToggleCountdown++;
                        if (m_iToggleCountdown == m_iToggleCountdownMax)
                        {
                            m_bStart = false;
                            m_bMode = false;
                            m_fPercent = 1.0f;
                        }
                    }
                    break;

                // The new duration applies from the next cycle: a false direction uses the second
                // value and a true direction uses the first, while the first cycle keeps the
                // earlier duration.
                case eTimerModes.ToggleAsymmetric:
                    m_bMode = !m_bMode;
                    if (m_bMode == true)
                    {
                        m_fTime = m_fTimeAsym[0];
                    }
                    else
                    {
                        m_fTime = m_fTimeAsym[1];
                    }
                    break;

                // Iterates the iteration number, stops at the set number
                case eTimerModes.Iterate:
                case eTimerModes.IterateOnce:
                    // With an iteration count of 3, the counter reads 1 and 2, then Iterate resets
                    // it to 0, while IterateOnce stops and holds it at 2.
                    m_iToggleCounter++;
                    if (m_iToggleCounter == m_iIterator)
                    {
                        switch (m_tTimerMode)
                        {
                            case eTimerModes.Iterate: m_iToggleCounter = 0; break;
                            case eTimerModes.IterateOnce: m_bStart = false; m_iToggleCounter = m_iIterator - 1; break;
                            default: break;
                        }
                    }
                    break;

                // Ping-Pong mode, resets to opposite-end at end of cycle
                case eTimerModes.Triangle:
                case eTimerModes.Sinus:
                    m_bMode = !m_bMode;
                    // Progress drops to 0 at the wrap even though leftover time remains, and it
                    // catches up on the next frame.
                    m_fPercent = 0.0f;
                    break;

                case eTimerModes.Continuous:
                    TimerFinished();
                    break;

                default: break;
            }
        }

        if (m_tTimerMode == eTimerModes.Triangle)
        {
            m_fTriangle = m_fPercent;
            // The first cycle runs with direction true, so the shaped value falls from 1 to 0,
            // then rises again: a progress of 0.25 gives 0.75, then 0.25.
            if (m_bMode == true)
            {
                m_fTriangle = Mathf.Clamp01(1.0f - m_fTriangle);
            }
        }
        if (m_tTimerMode == eTimerModes.Sinus)
        {
            // The cosine gives 1 at the cycle start, -1 at the midpoint and 1 again at the end.
            m_fTriangle = Mathf.Cos(m_fPercent * 2.0f * Mathf.PI);
        }
    }

    public float GetProgress()
    {
        return m_fPercent;
    }
    public float GetShapedValue()
    {
        return m_fTriangle;
    }
    public float GetSignedValue()
    {
        // This maps 0..1 to -1..1, so a shaped value of 0.75 gives 0.5.
        return m_fTriangle * 2.0f - 1.0f;
    }
    public bool IsForward()
    {
        return m_bMode;
    }
    public bool IsComplete()
    {
        // An exact match, which is reached because progress is clamped or set to exactly 1.
        return (m_fPercent == 1.0f);
    }
    public bool IsRunning()
    {
        return (m_bStart);
    }
    public int GetCurrentIteration()
    {
        return (m_iToggleCounter);
    }

    /// <summary>
    /// Only the Once and Continuous modes call this, and null entries are skipped.
    /// </summary>
    void TimerFinished()
    {
        foreach (TimerCallback t in m_tTimerEvents)
        {
            if (t != null)
                t();
        }
    }
}
