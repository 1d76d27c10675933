using UnityEngine;

/// <summary>
/// More of a sliding bar than just a gauge. Helps out with the health bars.
/// </summary>
public class GaugeBar : MonoBehaviour
{
    public tk2dSprite			v_Bar = null;
    public tk2dTextMesh			v_OptionalPercentLabel = null;
    public int                  v_MaxWidthPixels = 0;

    // Tweaks that allow us to bind to different numeric counters.
    private AnimatedNumberDisplay	m_OptionalUpdatingCounter = null;		// Auto update
    private float			m_OptionalUpdatingCounterMaxValue = 1;
    private Vector3 idOneOneOne = new Vector3(1, 1, 1);
    static readonly Color Color75to100 = new Color(0, 1, 0);
    static readonly Color Color50to75 = new Color(0.75f, 1, 0);
    static readonly Color Color25to49 = new Color(1, 1, 0);
    static readonly Color Color0to25 = new Color(1, 0, 0);

    /// <summary>
    /// This does nothing if we're using a binded counter to change it. This only works in standalone mode.
    /// </summary>
    /// <param name="newProgress"></param>
    public void SetPercent(float newProgress)
    {
        newProgress = Globals.ClampUnit(newProgress);
        // Example: 0.5 progress with v_MaxWidthPixels 100 gives a width of 50, applied as an x
        // scale of 25.
        float wScale = Globals.RoundToNearest(newProgress * v_MaxWidthPixels);
        idOneOneOne.x = wScale / 2;
        v_Bar.transform.localScale = idOneOneOne;
        // Thresholds are checked from the top down, so exactly 0.75, 0.5 and 0.25 fall into the
        // higher colour band.
        if (newProgress >= 0.75f)
        {
            v_Bar.color = Color75to100;
        }
        else if (newProgress >= 0.5f)
        {
            v_Bar.color = Color50to75;
        }
        else if (newProgress >= 0.25f)
        {
            v_Bar.color = Color25to49;
        }
        else
        {
            v_Bar.color = Color0to25;
        }

        if(v_OptionalPercentLabel != null)
        {
            // Example: 0.456 progress shows as "46 %".
            v_OptionalPercentLabel.SetText(Globals.RoundToInt(newProgress * 100).ToString() + " %");
        }
    }

    /// <summary>
    /// Call this at least once right after the bar is created.
    /// </summary>
    /// <param name="counter"></param>
    /// <param name="maxValue"></param>
    public void Bind(AnimatedNumberDisplay counter, int maxValue)
    {
        m_OptionalUpdatingCounter = counter;
        m_OptionalUpdatingCounterMaxValue = maxValue;
        Update();
    }

    void Update()
    {
        // While bound, the bar follows the counter's current value every frame, overriding any
        // direct SetPercent call.
        if (m_OptionalUpdatingCounter != null)
        {
            SetPercent(Globals.ClampUnit(m_OptionalUpdatingCounter.GetCurrentValue() / m_OptionalUpdatingCounterMaxValue));
        }
    }
}
