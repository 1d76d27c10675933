/*
 * Makes an object blink by switching its vertical scale between the y scale captured at the last
 * reset and zero, following a toggle-mode Timer.
 */
using UnityEngine;

/// <summary>
/// Toggles the vertical scale between its original value and zero.
/// </summary>
public class Flicker : MonoBehaviour
{
    private Timer m_Timer;
    private float m_InitialPositonY = 0.0f;

    void Start()
    {
        // Skips when ResetFlicker already ran before Start, so that earlier duration is kept.
        if (m_Timer == null)
        {
            ResetFlicker(0.0f);
        }
    }

    void Update()
    {
        if (m_Timer.IsForward())
        {
            transform.localScale = new Vector3(transform.localScale.x, m_InitialPositonY, transform.localScale.z);
        }
        else
        {
            transform.localScale = new Vector3(transform.localScale.x, 0, transform.localScale.z);
        }
    }

    public void ResetFlicker(float flickerFor)
    {
        if (m_Timer == null)
        {
            m_Timer = new Timer(Timer.eTimerModes.Toggle, 1.0f, false);
        }

        m_Timer.Play(flickerFor, 0.0f);
        // Captures the current y scale as the height restored on forward ticks.
        m_InitialPositonY = transform.localScale.y;

    }
}
