using Extensions;
using UnityEngine;

/// <summary>
/// Literally what the name implies. Used for attribute gauges.
/// </summary>
public class GaugeSegmented : MonoBehaviour
{
    public tk2dSprite[] v_Segments = null;

    /// <summary>
    /// Values below zero show no segments and values above the segment count show all of them.
    /// </summary>
    public void SetFilledSegments(int newValue)
    {
        newValue = Mathf.Clamp(newValue, 0, v_Segments.Length);
        for (int i = 0; i < v_Segments.Length; i++)
        {
            v_Segments[i].SetVisible(i < newValue);
        }
    }
}
