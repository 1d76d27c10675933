/*
 * Runs a talk box that types out one line at a time from three sources: an NPC's dialogue lines or
 * farewells, a narrated story given as a name and lines, and an event entry whose tag lines end in
 * a choice between option buttons. Each start method resets the shared line list, index and talk
 * kind, then draws the first line through UpdateTalkDialogue. EventTalkAdvance finishes the typing
 * or moves on through AdvanceToNextLine. For event entries, the state goes from Reading through
 * Clearing, where the options are shown, to Choosing, where the chosen result's lines are shown.
 * SetCallbacks must run first, because it wires the option buttons and stores the callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using GeneralExtensions = Extensions.GeneralExtensions;

public class Talkbox : MonoBehaviour
{
    public enum SpeakerKind
    {
        Npc = 0,
        Story,
        Dialogue,
        Narration,
    }

    public enum TalkState
    {
        Reading = 0,
        Clearing,
        Choosing,
    }

    public delegate void OptionSelectedHandler(int option);
    public delegate void CompletionHandler();

    public tk2dTextMesh     v_TalkingName;
    public TextAnimation    v_TalkingText;
    public tk2dTextMesh     v_TalkingQuestName;
    public tk2dTextMesh     v_TalkingDungeonName;

    public Animation2D      v_MarkerAnimation;

    public tk2dButton[]     v_ButtonsToHideAtStart;
    public tk2dButton[]     v_ButtonsOptions;
    public tk2dButton       v_Selector;

    public Animation2D      v_NPC_Level_Icon;

    /// <summary>
    /// Index into m_ltTalkList of the line on screen; each start method and Talk_AnswerQuestion set
    /// it back to 0.
    /// </summary>
    private int         m_iTalkIndex;
    private NPC         m_npcTalkingNPC;
    private EventEntry  m_Entry;
    private SpeakerKind m_eTalkType;

    /// <summary>
    /// When true, advancing past the last line leaves the box open, the end marker is hidden, and
    /// IsWaitingForInput can report true.
    /// </summary>
    private bool        m_bRapidPreTalk;

    /// <summary>
    /// Null after SetCallbacks and Close, which is what HasLines tests.
    /// </summary>
    private List<string> m_ltTalkList;
    private CompletionHandler       m_EventTalkNext;
    private OptionSelectedHandler   m_EventSelectOption;
    private CompletionHandler       m_EventQuestAccepted;

    /// <summary>
    /// Read only for Dialogue talks: Reading shows the tag lines, Clearing shows the option
    /// buttons, Choosing shows the chosen result's lines.
    /// </summary>
    private TalkState   m_eStateSelectOption;

    /// <summary>
    /// X position of the name texts, with the wider value used when the NPC level icon sits beside
    /// them.
    /// </summary>
    private static readonly float fNameOffsetX          = 10f;
    private static readonly float fNameOffsetX_WithIcon = 25f;

    /// <summary>
    /// Stores the callbacks, subscribes EventButtonOption to each option button, and leaves the box
    /// and its start-hidden buttons inactive with no lines.
    /// </summary>
    public void SetCallbacks(CompletionHandler EventTalkNext, CompletionHandler EventQuestAccepted, OptionSelectedHandler EventSelectOption = null)
    {
        m_ltTalkList = null;

        m_EventTalkNext     = EventTalkNext;
        m_EventQuestAccepted= EventQuestAccepted;
        m_EventSelectOption = EventSelectOption;

        if (v_ButtonsOptions != null)
        {
            for (int i = 0; i < v_ButtonsOptions.Length; i++)
            {
                v_ButtonsOptions[i].ButtonPressedEvent += EventButtonOption;
            }
        }

        GeneralExtensions.Deactivate(v_ButtonsToHideAtStart);
        GeneralExtensions.Deactivate(this);
    }

    private void Update()
    {
        // The selector hides once a rapid talk waits on its last line, and while a Dialogue shows
        // its option buttons.
        GeneralExtensions.SetVisible(v_Selector, !IsWaitingForInput() && !(m_eTalkType == SpeakerKind.Dialogue && m_eStateSelectOption == TalkState.Clearing));
    }

    private void OpenTalkbox()
    {
        GeneralExtensions.Activate(this);
        GeneralExtensions.Activate(v_Selector);
        // Focus goes to the selector so input presses reach it while the box is open; the option
        // buttons stay hidden until ShowConfirmationMessage.
        ScreenBase.Current.InputController.SetFocusedButton(v_Selector);
        GeneralExtensions.Deactivate(v_ButtonsOptions);
    }

    public void StartNpcTalk(NPC npcTalkingNPC, SpeakerKind eTalkType, bool bRapidPreTalk)
    {
        OpenTalkbox();

        m_npcTalkingNPC     = npcTalkingNPC;
        m_Entry             = null;
        m_eTalkType         = eTalkType;
        m_bRapidPreTalk     = bRapidPreTalk;
        m_iTalkIndex        = 0;

        v_TalkingText.SetGender(npcTalkingNPC.GetNpcData().Gender);
        m_ltTalkList        = null;

        v_NPC_Level_Icon.Stop();

        switch (m_eTalkType)
        {
            case SpeakerKind.Npc:
                m_ltTalkList = m_npcTalkingNPC.GetDialogueLines();

                // Frame list for the level icon: the current index, plus the next rank when the
                // NPC was made happier, e.g. index 2 and next rank 3 give "2,3".
                int iCurLevel = m_npcTalkingNPC.GetQuestGiver().GetNpcIndex();
                v_NPC_Level_Icon.v_Frames = iCurLevel.ToString();
                if (NPCMadeHappierTonight())
                {
                    int iNextLevel = AchievementManager.GetNpcRank(m_npcTalkingNPC.GetQuestGiver().NpcType).GetNextRank();
                    v_NPC_Level_Icon.v_Frames += "," + iNextLevel.ToString();
                }
                v_NPC_Level_Icon.Refresh(true, string.Empty, false);
                v_NPC_Level_Icon.Play();
                break;
            case SpeakerKind.Story:
                // Story talks show the NPC's farewells instead of its dialogue lines.
                m_ltTalkList        = m_npcTalkingNPC.GetNpcData().Farewells;
                break;
        }

        UpdateTalkDialogue();

        // Fired once for the first line here and again for each later line in AdvanceToNextLine.
        if (m_EventTalkNext != null)
        {
            m_EventTalkNext();
        }
    }
    
    // Dialogs without NPC files.
    public void StartDialogue(EventEntry entry, int iSelectOption)
    {
        OpenTalkbox();

        m_npcTalkingNPC     = null;
        m_Entry             = entry;
        m_eTalkType         = SpeakerKind.Dialogue;
        m_bRapidPreTalk     = false;
        m_iTalkIndex        = 0;

        v_TalkingText.SetGender(m_Entry.Gender);
        // The tags are copied, so that the later switch to result lines does not touch the entry's
        // own list.
        m_ltTalkList = new List<string>();
        foreach (string str in m_Entry.Tags)
        {
            m_ltTalkList.Add(str);
        }

        m_eStateSelectOption = TalkState.Reading;

        UpdateTalkDialogue();

        if (m_EventTalkNext != null)
        {
            m_EventTalkNext();
        }

        // A non-negative option skips the tag lines: the buttons are set up and then hidden again
        // while that option's result lines play, e.g. 1 plays Results[1].
        if (iSelectOption >= 0)
        {
            ShowConfirmationMessage();
            Talk_AnswerQuestion(iSelectOption);
        }
    }

    public void ShowStory(string strName, string strFirstLine, bool bRapidPreTalk)
    {
        List<string> ltLine = new List<string>();
        ltLine.Add(strFirstLine);

        ShowStory(strName, ltLine, bRapidPreTalk);
    }
    public void ShowStory(string strName, List<string> ltLine, bool bRapidPreTalk)
    {
        OpenTalkbox();
        if (v_NPC_Level_Icon != null)
        {
            GeneralExtensions.Deactivate(v_NPC_Level_Icon);
        }

        m_npcTalkingNPC     = null;
        m_Entry             = null;
        m_eTalkType         = SpeakerKind.Narration;
        m_bRapidPreTalk     = bRapidPreTalk;
        m_iTalkIndex        = 0;
        
        // Narration has no speaker data, so the text always types with the male gender setting.
        v_TalkingText.SetGender(eGender.Male);
        v_TalkingQuestName.SetText(string.Empty);
        v_TalkingDungeonName.SetText(string.Empty);

        m_ltTalkList        = ltLine;
        v_TalkingName.SetText(strName);

        UpdateTalkDialogue();

        if (m_EventTalkNext != null)
        {
            m_EventTalkNext();
        }
    }

    private void UpdateTalkDialogue()
    {
        // The last line gets the end marker, except a Dialogue still in Reading, which gets the
        // next marker because options follow; in rapid mode the end marker is hidden.
        if (IsOnLastLine())
        {
            if (m_eTalkType != SpeakerKind.Dialogue || m_eStateSelectOption != TalkState.Reading)
            {
                GeneralExtensions.SetVisible(v_MarkerAnimation, !m_bRapidPreTalk);
                v_MarkerAnimation.ChangeSprite("TextMarkerEnd_1");
            }
            else
            {
                GeneralExtensions.Activate(v_MarkerAnimation);
                v_MarkerAnimation.ChangeSprite("TextMarkerNext_1");
            }
        }
        else
        {
            GeneralExtensions.Activate(v_MarkerAnimation);
            v_MarkerAnimation.ChangeSprite("TextMarkerNext_1");
        }

        // Offsets and the icon are reset for every line and set again below only for an NPC with
        // quest progress.
        GeneralExtensions.SetLocalX(v_TalkingName, fNameOffsetX);
        if (v_TalkingQuestName != null)     GeneralExtensions.SetLocalX(v_TalkingQuestName, fNameOffsetX);
        if (v_TalkingDungeonName != null)   GeneralExtensions.SetLocalX(v_TalkingDungeonName, fNameOffsetX);
        if (v_NPC_Level_Icon != null)       GeneralExtensions.Deactivate(v_NPC_Level_Icon);
        switch (m_eTalkType)
        {
            case SpeakerKind.Npc:
            case SpeakerKind.Story:
                // Both Npc and Story read the NPC here, so m_npcTalkingNPC must be set for them.
                if (m_npcTalkingNPC.HasQuestProgress())
                {
                    GeneralExtensions.Activate(v_NPC_Level_Icon);
                    GeneralExtensions.SetLocalX(v_TalkingName, fNameOffsetX_WithIcon);
                    GeneralExtensions.SetLocalX(v_TalkingQuestName, fNameOffsetX_WithIcon);
                    GeneralExtensions.SetLocalX(v_TalkingDungeonName, fNameOffsetX_WithIcon);
                }
                v_TalkingName.text = m_npcTalkingNPC.GetDisplayName();
                if (NPCMadeHappierTonight())
                {
                    v_TalkingName.text += " (" + GeneralExtensions.FormatValue(this, TextKey.Town_NPCMadeHappier) + ") ";
                }
                v_TalkingName.Commit();
                // Quest and dungeon names show only for Available, TurnIn and InProgress quests.
                if (m_npcTalkingNPC.GetQuestStatus() == NPC.QuestStatus.Available || m_npcTalkingNPC.GetQuestStatus() == NPC.QuestStatus.TurnIn || m_npcTalkingNPC.GetQuestStatus() == NPC.QuestStatus.InProgress)
                {
                    v_TalkingQuestName.SetText(Globals.Quote + m_npcTalkingNPC.GetQuestName() + Globals.Quote);
                    v_TalkingDungeonName.SetText(DungeonRegistry.GetDungeonName(m_npcTalkingNPC.GetQuestDungeon()));
                }
                else
                {
                    v_TalkingQuestName.SetText(string.Empty);
                    v_TalkingDungeonName.SetText(string.Empty);
                }
                break;
            case SpeakerKind.Dialogue:
                v_TalkingName.SetText(m_Entry.Text);
                break;
        }        

        // Narration keeps the name set in ShowStory; an empty line list throws here.
        v_TalkingText.StartTyping(m_ltTalkList[m_iTalkIndex]);
    }

    private void AdvanceToNextLine()
    {
        // On the last line, a Dialogue in Reading shows the options, a Dialogue in Choosing
        // closes, and a Dialogue in Clearing waits for a button. Other talks close unless in rapid
        // mode, where the box stays open.
        if (IsOnLastLine())
        {
            if (m_eTalkType == SpeakerKind.Dialogue)
            {
                switch (m_eStateSelectOption)
                {
                    case TalkState.Reading:
                        ShowConfirmationMessage();
                        break;
                    case TalkState.Choosing:
                        Close();
                        break;
                }
            }
            else if (!m_bRapidPreTalk)
            {
                Close();
            }
        }
        else
        {
            m_iTalkIndex++;
            UpdateTalkDialogue();
            if (m_EventTalkNext != null)
            {
                m_EventTalkNext();
            }
        }
    }

    /// <summary>
    /// Returns early when already hidden, so m_EventQuestAccepted fires once for each open box, on
    /// any close.
    /// </summary>
    public void Close()
    {
        if (!GeneralExtensions.IsVisible(this))
        {
            return;
        }
        m_npcTalkingNPC = null;
        m_ltTalkList = null;

        GeneralExtensions.Deactivate(this);

        if (m_EventQuestAccepted != null)
        {
            m_EventQuestAccepted();
        }
    }

    /// <summary>
    /// True only in rapid mode, once the last line has finished typing.
    /// </summary>
    public bool IsWaitingForInput()
    {
        return v_TalkingText.IsFinished() && IsOnLastLine() && m_bRapidPreTalk;
    }

    private void ShowConfirmationMessage()
    {
        m_eStateSelectOption = TalkState.Clearing;
        v_TalkingName.SetText(string.Empty);
        v_TalkingText.ShowInstant(string.Empty);
        if (v_TalkingQuestName != null)
        {
            v_TalkingQuestName.SetText(string.Empty);
        }
        if (v_TalkingDungeonName != null)
        {
            v_TalkingDungeonName.SetText(string.Empty);
        }
        GeneralExtensions.Deactivate(v_MarkerAnimation);

        // One button for each choice, labelled from the choice's first string, so there must be at
        // least as many buttons as choices.
        for (int i = 0; i < m_Entry.Choices.Count; i++)
        {            
            GeneralExtensions.Activate(v_ButtonsOptions[i]);
            GeneralExtensions.SetText(v_ButtonsOptions[i], GeneralExtensions.GetFirst<string>(m_Entry.Choices[i]));
        }
    }

    private void Talk_AnswerQuestion(int iOption)
    {
        // Replaces the lines with the chosen option's result lines and restarts at the first of
        // them.
        m_ltTalkList        = new List<string>();
        foreach (string str in m_Entry.Results[iOption])
        {
            m_ltTalkList.Add(str);
        }

        m_iTalkIndex        = 0;
        // Choosing makes the last result line close the box on the next advance.
        m_eStateSelectOption= TalkState.Choosing;
        GeneralExtensions.Deactivate(v_ButtonsOptions);
        
        UpdateTalkDialogue();

        if (m_EventSelectOption != null)
        {
            m_EventSelectOption(iOption);
        }
    }

    public bool IsOnLastLine()
    {
        // With 3 lines, true from index 2 on; with an empty list the bound is -1, so index 0
        // already counts as last.
        return (m_iTalkIndex >= m_ltTalkList.Count - 1);
    }
    public bool HasLines()
    {
        return m_ltTalkList != null;
    }

    private bool NPCMadeHappierTonight()
    {
        // True only for a quest in progress whose next rank is above the quest giver's current
        // index, e.g. next rank 3 against index 2.
        if (m_npcTalkingNPC != null && m_npcTalkingNPC.HasQuestProgress() && m_npcTalkingNPC.GetQuestStatus() == NPC.QuestStatus.InProgress)
        {
            return AchievementManager.GetNpcRank(m_npcTalkingNPC.GetQuestGiver().NpcType).GetNextRank() > m_npcTalkingNPC.GetQuestGiver().GetNpcIndex();
        }
        return false;
    }

    public void EventTalkAdvance()
    {
        // A press while text is still typing shows the line whole instead of advancing, so no line
        // is skipped unread.
        if (v_TalkingText.IsFinished())
        {
            AdvanceToNextLine();
        }
        else
        {            
            v_TalkingText.FinishTyping();
        }
    }

    // The option number is taken from the last '_' separated part of the button's name.
    public void EventButtonOption(tk2dButton  button)
    {
        ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.Click);

        // A button named "Option_2" gives 2; a name whose last part is not a number throws.
        int iResponse = int.Parse(GeneralExtensions.Last<string>(button.name.Split('_')));
        Talk_AnswerQuestion(iResponse);
    }
}
