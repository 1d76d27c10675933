/*
 * Shows one text mesh with a typewriter effect. The timer runs for a fixed time per character, and
 * each unpaused frame reveals a share of the characters equal to timer progress. It also plays a
 * gendered speaking sound on those frames. Initialization is lazy, so any public method can be
 * called first.
 */
using UnityEngine;

using Extensions;


public class TextAnimation : MonoBehaviour 
{
    private const float c_CharacterAppearTime   = 0.017f;

    private Timer v_Timer;
    private tk2dTextMesh v_TextMesh;
    private string v_FullText;
    private bool v_Playing;
    private eGender v_Gender;

    private void v_Init()
    {
        if(v_TextMesh == null)
        {
            v_TextMesh = GetComponent<tk2dTextMesh>();
            // Starting a new text replaces this placeholder duration.
            v_Timer = new Timer(Timer.eTimerModes.Once, 1.0f, false);
        }
    }

    private void Update()
    {
        if (v_Playing  && Globals.pPause == false)
        {
            if (v_Timer.IsComplete()) 
            {
                v_Playing = false;
                // Sets the full text at the end, so no rounding leaves characters hidden.
                v_TextMesh.SetText(v_FullText);
            }
            else
            {
                UpdateText();
                ScreenBase.AudioControlInstance.PlaySpeak(v_Gender);
            }
        }
    }

    public void StartTyping(string a_Text)
    {
        v_Init();

        v_FullText = a_Text;
        // For a text of 100 characters, this runs for 1.7.
        v_Timer.Play(c_CharacterAppearTime * v_FullText.Length, 0f);
        UpdateText();

        v_Playing = true;
    }

    public void ShowInstant(string a_Text)
    {
        v_Init();

        v_FullText = a_Text;
        v_Timer.Pause();
        v_Playing = false;
        v_TextMesh.SetText(v_FullText);
    }

    private void UpdateText()
    {
        // Rounds so the last character appears near the end; a count of zero clears the mesh
        // instead.
        var lCount = Globals.RoundToInt(v_Timer.GetProgress() * v_FullText.Length);

        if (lCount > 0)
        {
            v_TextMesh.text = v_FullText;
            v_TextMesh.pVisibleCharCount = lCount;
            v_TextMesh.Commit();
        }
        else
        {
            v_TextMesh.SetText(string.Empty);
        }
    }
    public void SetGender(eGender a_Gender)
    {
        v_Gender = a_Gender;
    }

    public void FinishTyping()
    {
        ShowInstant(v_FullText);
    }

    public bool IsFinished()
    {
        v_Init();
        return !v_Timer.IsRunning();
    }

    /// <summary>
    /// Writes the text into the mesh as a side effect, then counts line breaks. At most four breaks
    /// means no more than five lines.
    /// </summary>
    public bool FitsWithinLines(string a_Text)
    {
        v_Init();
        var lNewLineCount = 4;
        v_TextMesh.SetText(a_Text);
        var lTotalLines = 0;
        for (int i = 0; i < v_TextMesh.text.Length; i++) if (v_TextMesh.text[i] == '\n') lTotalLines++;
        return lTotalLines <= lNewLineCount;
    }
}
