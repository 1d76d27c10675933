/*
 * Runs a speech bubble above a character as a timed state machine. The text is wrapped across
 * stacked text meshes, and the bubble can wait first. It then scales up from zero and stays either
 * for a set time or until clicked, then scales down and deactivates. One timer is reused for every
 * timed phase, so each state change restarts it with that phase's length. Setup must run before
 * anything else because it creates the timer and the text queue.
 */
using UnityEngine;
using System.Collections.Generic;
using Extensions;

public class SpeechBubble : MonoBehaviour 
{
    /// <summary>
    /// A wait time equal to this skips the Delayed state in SetText and starts growing at once.
    /// </summary>
    public const float ZeroDelay = 0f;

    private const float c_appearTime = 1f;
    private const float c_disappearTime = 0f;

    /// <summary>
    /// Length of both the grow and the shrink animation, in the same units Timer.Play takes.
    /// </summary>
    private const float c_updateTextTime = 0.1f;
    /// <summary>
    /// Display lengths passed to ShowText; they become the length of the Displaying phase.
    /// </summary>
    public const float DefaultDuration = 2.5f;
    public const float UnitDuration = 1.0f;
    public const float LongDuration = 2.0f;
    public const float ExtendedDuration = 2.5f;

    /// <summary>
    /// Stacked lines filled by v_SetFormatedText; the last mesh is never split, so it keeps any
    /// overflow.
    /// </summary>
    public tk2dTextMesh[] v_TextMeshs;
    public TextAnimation v_TextAnimation;
    public Animation2D v_MarkerAnimation;

    private Hero v_Hero;
    private Timer v_ShowTimer;
    private tk2dSprite v_ParentSprite;
    private BubbleState v_State = BubbleState.Hidden;
    /// <summary>
    /// Set by ShowTexts and cleared when growing ends; it picks AwaitingClick over the timed
    /// Displaying state.
    /// </summary>
    private bool v_Manual;
    /// <summary>
    /// Kept so that a Delayed bubble can start growing later with the display time it was first
    /// given.
    /// </summary>
    private float v_ShowTime;
    /// <summary>
    /// Texts still waiting for EventClick, in display order.
    /// </summary>
    private List<string> v_TextList;
    /// <summary>
    /// Widest a line may measure before v_SetFormatedText wraps it.
    /// </summary>
    public float v_Width = 54;

    /// <summary>
    /// Y offsets per line, chosen by line count: row n-1 holds the y of each of n lines. So one
    /// line sits at 3, and two lines sit at 8 and -2.
    /// </summary>
    private readonly float[][] v_TextPositions = new float[][] 
    {
        new float[] {3},
        new float[] {8,-2},
        new float[] {12,3,-6},
        new float[] {14,7,0,-7},
        new float[] {19,11,3,-5,-13}
    };

    public void Setup(Hero a_Hero = null)
    {
        tk2dButton lButton = GetComponent<tk2dButton>();
        if(lButton != null) lButton.ForceStart();
        v_TextList = new List<string>();
        v_Hero = a_Hero;
        v_ShowTimer = new Timer(Timer.eTimerModes.Once, c_updateTextTime, false);
        // Needs a parent transform; Update follows the flip of the parent's sprite.
        v_ParentSprite = transform.parent.GetComponent<tk2dSprite>();
        v_State = BubbleState.Hidden;
        this.Deactivate();
    }

    private void Update()
    {
        switch (v_State)
        {
            case BubbleState.Displaying:
                if(v_ShowTimer.IsComplete())
                    StartHiding();
                break;
            case BubbleState.AwaitingClick:
                break;
            case BubbleState.Delayed:
                if(v_ShowTimer.IsComplete())
                    SetText(v_ShowTime, 0f);
                break;
            case BubbleState.Hidden:
                this.Deactivate();
                break;
            case BubbleState.Growing:
                // Scale follows timer progress from 0 to 1 while growing.
                transform.localScale = new Vector3(v_ShowTimer.GetProgress(), v_ShowTimer.GetProgress(), transform.localScale.z);
                if(v_ShowTimer.IsComplete())
                {
                    if (v_Manual)
                    {
                        v_Manual = false;
                        v_State = BubbleState.AwaitingClick;
                        UpdateMarker();
                    }
                    else
                    {
                        v_State = BubbleState.Displaying;
                        v_ShowTimer.Play(v_ShowTime, 0f);
                    }
                    // Runs once, when growing completes, on either path.
                    ScreenBase.RefreshUiElements();
                }
                break;
            case BubbleState.Shrinking:
                // Mirrors the grow: scale falls from 1 to 0 as progress rises.
                transform.localScale = new Vector3(1.0f - v_ShowTimer.GetProgress(), 1.0f - v_ShowTimer.GetProgress(), transform.localScale.z);
                if(v_ShowTimer.IsComplete())
                {
                    v_State = BubbleState.Hidden;
                    this.Deactivate();
                }
                break;
		}
        
        // When the parent sprite is flipped on X, the text meshes are scaled to -1 so the text
        // still reads forwards. Their x also moves from 1 to 0.
        if (v_ParentSprite != null && IsVisible())
        {
            var lScale = 1.0f;
            var lPosition = 1.0f;
            if(v_ParentSprite.IsFlippedX())
            {
                lScale = -1.0f;
                lPosition = 0.0f;
            }
            foreach(var lTextMesh in v_TextMeshs)
            {
                lTextMesh.transform.localScale = new Vector3(lScale, 1, 1);
                lTextMesh.SetLocalX(lPosition);
            }
        }
    }

    /// <summary>
    /// Needs at least one text. The first is shown at once and the rest are queued for EventClick.
    /// SetText(0) grows with no delay, and the manual flag makes the bubble wait for clicks instead
    /// of using the zero show time.
    /// </summary>
    public void ShowTexts(List<string> a_TextList)
    {
        v_Manual = true;
        v_TextList.Clear();
        for (var i = 1; i < a_TextList.Count; i++) v_TextList.Add(a_TextList[i]);

        v_TextAnimation.ShowInstant(a_TextList[0]);
        SetText(0);
    }

    public void ShowText(string a_Text, float a_ShowTime = DefaultDuration, float a_WaitTime = ZeroDelay)
    {
        v_SetFormatedText(a_Text);
        SetText(a_ShowTime, a_WaitTime);
    }

    public void PlayTavernIdle()
    {
        ShowText(v_Hero.GetRandomTextFromArray(HeroDatabase.eHeroTexts.TavernIdle), DefaultDuration, ZeroDelay);
    }
    public void PlayTavernHired()
    {
        ShowText(v_Hero.GetRandomTextFromArray(HeroDatabase.eHeroTexts.TavernHired), UnitDuration, ZeroDelay);
    }
    public void PlayTavernRejected()
    {
        ShowText(v_Hero.GetRandomTextFromArray(HeroDatabase.eHeroTexts.TavernRejected), UnitDuration, ZeroDelay);
    }

    public void PlayTownIdle()
    {
        ShowText(v_Hero.GetRandomTextFromArray(HeroDatabase.eHeroTexts.TownIdle), DefaultDuration, ZeroDelay);
    }

	public void ShowNpcText(NPC a_NPC, float a_WaitTime = ZeroDelay)
    {
        ShowText(a_NPC.GetDialogueKey(), ExtendedDuration, a_WaitTime);
    }

    /// <summary>
    /// BattleIntro and BattleDeath always play. Other kinds are skipped, returning false, whenever
    /// the 0.5 chance roll succeeds.
    /// </summary>
    public bool TryShowHeroText(
        HeroDatabase.eHeroTexts a_SpecificText, 
        float a_WaitTime, 
        float a_ShowTime = ZeroDelay)
    {
        if (a_SpecificText != HeroDatabase.eHeroTexts.BattleIntro &&
            a_SpecificText != HeroDatabase.eHeroTexts.BattleDeath && 
            RandomUtil.RollChanceUnbuffered(0.5f)) return false;
        
        // A zero or negative show time falls back to LongDuration.
        if (a_ShowTime <= 0) a_ShowTime = LongDuration;
        // Starts shrinking every other hero's bubble, so this one is not shown alongside them.
        foreach (CharacterHero lCharacter in ScreenBase.Current.Heroes)
        {
            if (lCharacter.GetHeroData() != v_Hero)
            {
                lCharacter.v_SpeechBubble.StartHiding();
            }
        }
        ShowText(v_Hero.GetRandomTextFromArray(a_SpecificText), a_ShowTime, a_WaitTime);
        return true;
    }

    /// <summary>
    /// Enters Delayed for a non-zero wait and Growing otherwise; Update takes each path from there.
    /// </summary>
    private void SetText(float a_ShowTime, float a_WaitTime = ZeroDelay)
    {
        v_ShowTime = a_ShowTime;

        this.Activate();
        // Starts from zero scale so the grow animation begins from nothing, even after a delay.
        transform.localScale = new Vector3(0.0f, 0.0f, transform.localScale.z);

        if(a_WaitTime != ZeroDelay)
        {
            v_State = BubbleState.Delayed;
            v_ShowTimer.Play(a_WaitTime, 0f);
        }
        else
        {
            v_State = BubbleState.Growing;
            v_ShowTimer.Play(c_updateTextTime, 0f);
        }
        UpdateMarker();
    }

    public void StartHiding()
    {
        // Calling again while Hidden or Shrinking does nothing, so repeated calls do not restart
        // the shrink timer.
        if(v_State == BubbleState.Hidden || v_State == BubbleState.Shrinking) return;
        v_State = BubbleState.Shrinking;
        v_ShowTimer.Play(c_updateTextTime, 0f);
    }

    public bool IsVisible()
    {
        return v_State != BubbleState.Hidden;
    }

    /// <summary>
    /// The marker shows only while awaiting a click. It uses the end sprite when the queue is empty
    /// and the next sprite otherwise.
    /// </summary>
    private void UpdateMarker()
    {
        if (v_MarkerAnimation == null) return;

        if (v_State == BubbleState.AwaitingClick)
        {
            v_MarkerAnimation.Activate();
            if (v_TextList.IsEmpty())
            {
                v_MarkerAnimation.ChangeSprite("TextMarkerEnd_1");
            }
            else
            {
                v_MarkerAnimation.ChangeSprite("TextMarkerNext_1");
            }
        }
        else
        {
            v_MarkerAnimation.Deactivate();
        }
    }

    /// <summary>
    /// The first click on a text that is still typing completes it. A later click shows the next
    /// queued text, or hides the bubble when none is left.
    /// </summary>
    public void EventClick()
    {
        if (v_State == BubbleState.AwaitingClick)
        {
            if (v_TextAnimation.IsFinished())
            {
                if (v_TextList.IsEmpty())
                {
                    StartHiding();
                }
                else
                {
                    v_TextAnimation.StartTyping(v_TextList.GetFirst());
                    v_TextList.RemoveAt(0);
                    UpdateMarker();
                }
            }
            else
            {
                v_TextAnimation.FinishTyping();
            }
        }
    }

    private enum BubbleState{ Hidden, Delayed, Growing, Displaying, AwaitingClick, Shrinking};

    public void UseSmallSprite()
    {
        GetComponent<tk2dSprite>().SetSprite("SpeechSmall");
    }

    /// <summary>
    /// Wraps the text from line to line, working down from the first mesh. For each line it breaks
    /// at the last space, then at the last hyphen, then at the paragraph marker, until the line
    /// fits v_Width.
    /// </summary>
    private void v_SetFormatedText(string a_Text)
    {
        foreach (var lTextMesh in v_TextMeshs) lTextMesh.text = string.Empty;
        v_TextMeshs[0].text = a_Text.Trim();

        var lPrototype = v_TextMeshs[0];
        for (var i = 0; i < v_TextMeshs.Length - 1; i++)
        {
            while (Globals.MeasureTextWidth(lPrototype, v_TextMeshs[i].text) > v_Width)
            {
                var lIndex = v_TextMeshs[i].text.LastIndexOf(' ');
                if (lIndex < 0)
                {
                    // Trailing hyphens are ignored. For "ab-cd" the index is 2, and inserting
                    // gives "ab--cd". The line keeps "ab-" and "cd" moves down.
                    lIndex = v_TextMeshs[i].text.TrimEnd('-').LastIndexOf('-');
                    if (lIndex >= 0)
                    {
                        v_TextMeshs[i].text = v_TextMeshs[i].text.Insert(lIndex, "-");
                        lIndex++;
                    }
                }
                if (lIndex < 0)
                {
                    // A break at the paragraph marker gets a hyphen in front of it; the marker
                    // itself falls at the cut and is dropped.
                    lIndex = v_TextMeshs[i].text.LastIndexOf(Globals.pCHAR_PARAGRAPH);
                    if (lIndex >= 0)
                    {
                        v_TextMeshs[i].text = v_TextMeshs[i].text.Insert(lIndex, "-");
                        lIndex++;
                    }
                }
                // With no break point left, the line stays too wide.
                if (lIndex < 0) break;
                // The cut-off tail goes in front of whatever the next line already holds.
                v_TextMeshs[i + 1].text = (v_TextMeshs[i].text.Substring(lIndex + 1) + " " + v_TextMeshs[i + 1].text).Trim();
                v_TextMeshs[i].text = v_TextMeshs[i].text.Substring(0, lIndex).Trim();
            }
        }

        var lCount = 0;
        foreach (var lOne in v_TextMeshs)
        {
            // Removes any paragraph markers that are left before committing.
            lOne.text = lOne.text.Replace(Globals.pCHAR_PARAGRAPH.ToString(), string.Empty);
            lOne.Commit();
            if (lOne.text != string.Empty) lCount++;
        }
        // Non-empty lines are counted, and their positions are taken from the row for that count.
        for (var i = 0; i < lCount; i++) v_TextMeshs[i].SetLocalY(v_TextPositions[lCount - 1][i]);
    }
}
