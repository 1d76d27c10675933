/*
 * Cycles a sprite's colour through red, yellow, green, cyan, blue and magenta, then back to red.
 * Each blend takes v_Tick seconds, driven by the progress of a one-shot timer that restarts at the
 * end of each step. Alpha is fixed to v_Alpha.
 */
using UnityEngine;

public class ColorFlow : MonoBehaviour
{
    tk2dSprite m_Sprite;
    Timer m_Timer;
    public float v_Tick = Globals.Half;
    public float v_Alpha = 0.75f;

    int m_State;

    /// <summary>
    /// The array is static, so every instance shares it, and the alpha written into it is whatever
    /// the last Start used.
    /// </summary>
    static Color[] s_TempColors = new Color[]{
        new Color(1, 0, 0),
        new Color(1, 1, 0),
        new Color(0, 1, 0),
        new Color(0, 1, 1),
        new Color(0, 0, 1),
        new Color(1, 0, 1)
    };

	/***************************************/
	/***************************************/
    void Start()
    {
        for (int t = 0; t < s_TempColors.Length; t++) {
            s_TempColors[t].a = v_Alpha;
        }
        m_Sprite = this.GetComponent<tk2dSprite>();
        m_State = 0;
        m_Timer = new Timer(Timer.eTimerModes.Once, v_Tick, true);
        m_Timer.Restart();
    }
	/***************************************/

	/***************************************/
	/***************************************/
    void Update()
    {
        if (m_Timer.IsComplete()) {
            m_Timer.Restart();
            ++m_State;
            if (m_State == s_TempColors.Length) {
                m_State = 0;
            }
        }
        // m_State is the colour being blended toward, from the one before it. State 0 blends from
        // magenta, the last entry, back to red.
        if (m_State > 0) {
            m_Sprite.color = Color.Lerp(s_TempColors[m_State - 1], s_TempColors[m_State], m_Timer.GetProgress());
        } else {
            m_Sprite.color = Color.Lerp(s_TempColors[s_TempColors.Length - 1], s_TempColors[0], m_Timer.GetProgress());
        }
        // Alpha is set again to v_Alpha, whatever the blended colours held.
        m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, v_Alpha);
    }
}
