using System;
using UnityEngine;

// To flash, attach this to a sprite and set the correct Color here or in the editor.
public class Flash : MonoBehaviour
{
    public float v_Tick = Globals.Half;
    public Color v_Color1 = Color.white;
    public Color v_Color2 = Globals.Transparent;
    public bool v_RunDuringPause = false; // Should this run while the application is paused?

    private Timer m_Timer = null;
    private tk2dSprite m_Sprite = null;

	void Start ()
    {
        Initialize();
	}

    /// <summary>
    /// Safe to call more than once: the sprite lookup and timer creation only happen while their
    /// fields are still null, so an early call from another script is not undone by Start.
    /// </summary>
    public void Initialize()
    {
        if (m_Sprite == null)
        {
            m_Sprite = this.GetComponent<tk2dSprite>();
        }

        if (m_Timer == null)
        {
            m_Timer = new Timer(Timer.eTimerModes.Toggle, v_Tick, v_RunDuringPause);
            m_Timer.Restart();
        }
    }

    void Update()
    {
        if (m_Timer == null || m_Sprite == null)
        {
            return;
        }

        // The timer toggles every v_Tick seconds, so the sprite alternates between the two colours
        // at that rate.
        if (m_Timer.IsForward())
        {
            m_Sprite.color = v_Color1;
        }
        else
        {
            m_Sprite.color = v_Color2;
        }
    }
}
