/*
 * Drives a wandering, talking NPC sprite with quest markers. Initialize caches its profile, sprite
 * ids and timers and must run before the other methods. Update then runs a small state machine:
 * Idle starts a walk when the speak timer completes, Walking returns to Idle once BehaviorMove
 * stops, and Talking only animates. m_TimerInteraction is shared by all states and alternates the
 * two frames they show. Dialogue and quest queries are forwarded to the QuestGiver.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NPC : MonoBehaviour
{
	
	public SpeechBubble v_SpeechBubble;
	public tk2dSprite v_SpriteExtra;
	public Animation2D v_QuestMarkerAvailable;

	#region Private Variables
	private tk2dSprite m_Sprite;
	private BehaviorMove m_BehaviorMove;
	private QuestGiver m_QuestGiver;
	private NpcProfile m_NPCData;
	/// <summary>
	/// Indexed by Character.eAnimationFrames values, so each frame used in Update must map to an
	/// index below 8.
	/// </summary>
	private int[] m_SpritesIds;
	private NpcState m_State;
	private Timer m_TimerSpeakUp;
	private Timer m_TimerInteraction;
	private float m_AreaX;
	private float m_AreaY;
	private int m_SpriteExtraIdForward;
	private int m_SpriteExtraIdBack;
	private bool m_ExtraSpriteExists;
	private Shadow m_Shadow;
	private bool m_InteractWithHero;
	public bool DialogueSeen;

	private static readonly float kWalkSpeed = 20f;
	private static readonly float kStateIdleSpeakInteractionTimerMin = 2f;
	private static readonly float kStateIdleSpeakInteractionTimerMax = 8f;
	private static readonly float kWalkingFrameTimer = Globals.Quarter;
	private static readonly float kIdleFrameTimer = Globals.Half;
	private static readonly Color kQuestMarkerColor = new Color(0f, 1f, 0f, 1f);
	#endregion
	
	#region Public Setup
	public void Initialize(QuestGiver iQuestGiver, bool iInteractWithHero, float iAreaX = 0f, float iAreaY = 0f)
	{
        m_InteractWithHero = iInteractWithHero;
        m_QuestGiver = iQuestGiver;
        m_NPCData = m_QuestGiver.GetNpcData();
		m_State = NpcState.Idle;
		m_AreaX = iAreaX;
		m_AreaY = iAreaY;
        DialogueSeen = false;
		
		m_Sprite = GetComponent<tk2dSprite>();
		m_BehaviorMove = GetComponent<BehaviorMove>();
		m_BehaviorMove.EnsureInitialized();
		v_SpeechBubble.Setup(null);
		// A one-shot timer with a random 2 to 8 second delay. When it completes in Idle and
		// m_InteractWithHero is set, the NPC starts a wander walk.
		m_TimerSpeakUp = new Timer(Timer.eTimerModes.Once, 1f, false);
		m_TimerSpeakUp.Play(RandomUtil.Range(kStateIdleSpeakInteractionTimerMin, kStateIdleSpeakInteractionTimerMax), 0f);
		// A toggle timer whose IsForward result Update uses to pick between two frames.
		m_TimerInteraction = new Timer(Timer.eTimerModes.Toggle, kWalkingFrameTimer, false);

		string lNPCPrefix = "NPC_" + m_NPCData.Kind + "_";
		m_SpritesIds = new int[8];

		string[] lFrameNames = new string[m_SpritesIds.Length];

		for (int i = 0; i < lFrameNames.Length; ++i)
		{
			lFrameNames[i] = String.Empty;
		}

		lFrameNames[(int)Character.eAnimationFrames.FrameA] = "Idle_1";
		lFrameNames[(int)Character.eAnimationFrames.FrameB] = "Idle_2";
		lFrameNames[(int)Character.eAnimationFrames.Moving] = "Walking";

		for (int i = 0; i < m_SpritesIds.Length; ++i)
		{
			// Frames without a name fall back to the sprite's current id. Only FrameA, FrameB and
			// Moving get NPC-specific sprites.
			if (lFrameNames[i] == String.Empty)
			{
				m_SpritesIds[i] = m_Sprite.spriteId;
			}
			else
			{
				m_SpritesIds[i] = m_Sprite.GetSpriteIdByName(lNPCPrefix + lFrameNames[i]);
			}
		}

		string lSpriteExtraPrefix = lNPCPrefix + "Extra_";
		// Only the "R" sprite is checked, and the "L" sprite is looked up on the same condition.
		m_ExtraSpriteExists = m_Sprite.CheckIfSpriteExistsByName(lSpriteExtraPrefix + "R");

		if (m_ExtraSpriteExists == true)
		{
			m_SpriteExtraIdForward = m_Sprite.GetSpriteIdByName(lSpriteExtraPrefix + "R");
			m_SpriteExtraIdBack = m_Sprite.GetSpriteIdByName(lSpriteExtraPrefix + "L");
			v_SpriteExtra.SetSprite(m_SpriteExtraIdForward);
		}
		else
		{
			Extensions.GeneralExtensions.Deactivate(v_SpriteExtra);
		}
		
		v_QuestMarkerAvailable.Refresh(false, String.Empty, false);
		UpdateQuestMarker();
		m_State = NpcState.Disabled;
		ResetToIdle();
		m_Shadow = Shadow.GetOrAttach(PrefabManager.pPrefabManagerGlobalInstance.v_Prefab_Shadow, m_Sprite);
	}
	#endregion

	#region Unity Methods
	void Update()
	{
		if (m_State == NpcState.Disabled)
		{
			return;
		}

		switch (m_State)
		{
			case NpcState.Idle:
				ChangeSprite((Character.eAnimationFrames)(m_TimerInteraction.IsForward() == true ? (int)Character.eAnimationFrames.FrameB : (int)Character.eAnimationFrames.FrameA)); 
			
				if (m_TimerSpeakUp.IsComplete() == true && m_InteractWithHero == true)
				{
					StateNPCMoving();
				}
				break;
			case NpcState.Walking:
				// While walking, the Moving frame alternates with FrameA.
				ChangeSprite((Character.eAnimationFrames)(m_TimerInteraction.IsForward() == true ? (int)Character.eAnimationFrames.Moving : (int)Character.eAnimationFrames.FrameA));

				if (m_BehaviorMove.IsMoving() == false)
				{
					ResetToIdle();
				}
				break;
			case NpcState.Talking:
				ChangeSprite((Character.eAnimationFrames)(m_TimerInteraction.IsForward() == true ? (int)Character.eAnimationFrames.FrameB : (int)Character.eAnimationFrames.FrameA));
				break;
		}

		// The extra sprite mirrors the body's flip and swaps to the back sprite when flipped.
		if (m_ExtraSpriteExists == true)
		{
			v_SpriteExtra.FlipX(m_Sprite.IsFlippedX());
			
			if (m_Sprite.IsFlippedX() == true)
			{
				v_SpriteExtra.SetSprite(m_SpriteExtraIdBack);
			}
			else
			{
				v_SpriteExtra.SetSprite(m_SpriteExtraIdForward);
			}
		}
		
		v_QuestMarkerAvailable.FlipX(m_Sprite.IsFlippedX());
	}

	void ChangeSprite(Character.eAnimationFrames iFrame)
	{
		m_Sprite.spriteId = m_SpritesIds[(int)iFrame];
	}
	#endregion

	#region States
	public void ResetToIdle()
	{
		m_BehaviorMove.Stop();
		// Movement stops and the wander delay restarts on every call. The frame timer restarts
		// only when entering Idle from another state, so repeated calls in Idle keep the animation
		// phase.
		m_TimerSpeakUp.Play(RandomUtil.Range(kStateIdleSpeakInteractionTimerMin, kStateIdleSpeakInteractionTimerMax), 0f);

		if (m_State != NpcState.Idle)
		{
			m_State = NpcState.Idle;
			m_TimerInteraction.Play(kIdleFrameTimer, 0f);
		}
	}

	private void StateNPCMoving()
	{
		// Picks a random value between m_AreaX and m_AreaY as the target. With the default 0 and 0
		// this is always 0.
		m_BehaviorMove.MoveAtSpeed(RandomUtil.Range(m_AreaX, m_AreaY), kWalkSpeed);
		m_State = NpcState.Walking;
		m_TimerInteraction.Play(kWalkingFrameTimer, 0f);
	}

	private void StateNPCInteracting()
	{
		// Pausing the speak timer keeps a completed delay from starting a wander walk while the
		// NPC is talking.
		m_TimerSpeakUp.Pause();
		m_BehaviorMove.Stop();
		m_State = NpcState.Talking;
		m_TimerInteraction.Play(kIdleFrameTimer, 0f);
		v_SpeechBubble.StartHiding();
	}
	#endregion

	#region Methods
	public void WalkTo(float iDestinyX, float iDestinyY = -1f)
	{
		// A negative Y (the default -1) means moving along X only at walking speed. Example:
		// WalkTo(120) calls MoveAtSpeed(120, 20), while WalkTo(120, 40) calls MoveTo.
		if (iDestinyY >= 0f)
		{
			m_BehaviorMove.MoveTo(iDestinyX, iDestinyY);
		}
		else
		{
			m_BehaviorMove.MoveAtSpeed(iDestinyX, kWalkSpeed);
		}
		
		m_State = NpcState.Walking;
		m_TimerInteraction.Play(kWalkingFrameTimer, 0f);
	}
	
	public void SetTalking(bool iToggle, eDirections iDirection = eDirections.Right)
	{
		// The facing direction is applied on every true call, even when the NPC is already
		// talking.
		if (iToggle == true)
		{
			FaceDirection(iDirection);
		}

		if (iToggle == true && m_State != NpcState.Talking)
		{
			StateNPCInteracting();
		}
		else if (iToggle == false && m_State == NpcState.Talking)
		{
			ResetToIdle();
		}
	}

	public void FaceDirection(eDirections iDirection)
	{
		m_Sprite.FlipX(iDirection == eDirections.Left);
		// The shadow is refreshed after the flip so it matches the sprite's new orientation.
		m_Shadow.Refresh();
	}

	public void HideVisuals()
	{
		Extensions.GeneralExtensions.Deactivate(m_Shadow);
		Extensions.GeneralExtensions.SetAlpha(m_Sprite, 0f);
	}

	public void UpdateQuestMarker()
	{
		// Available shows a white marker that animates. TurnIn shows a green marker that is
		// stopped. Any other status hides the marker.
		switch (m_QuestGiver.GetNpcState())
		{
			case QuestStatus.Available:
				Extensions.GeneralExtensions.Activate(v_QuestMarkerAvailable);
				v_QuestMarkerAvailable.SetColor(Color.white);
				v_QuestMarkerAvailable.Play();
				break;
			case QuestStatus.TurnIn:
				Extensions.GeneralExtensions.Activate(v_QuestMarkerAvailable);
				v_QuestMarkerAvailable.SetColor(kQuestMarkerColor);
				v_QuestMarkerAvailable.Stop();
				break;
			default:
				v_QuestMarkerAvailable.Stop();
				Extensions.GeneralExtensions.Deactivate(v_QuestMarkerAvailable);
				break;
		}
	}
	#endregion

	#region Getters
	public NpcRegistry.NpcKind GetNpcId()
	{
		return m_NPCData.Kind;
	}
	
	public string GetDisplayName()
	{
		return m_NPCData.Name;
	}

	public NPC.NpcState GetState()
	{
		return m_State;
	}

	public bool IsTalking()
	{
		return m_State == NpcState.Talking;
	}

	public bool IsWalking()
	{
		return m_State == NpcState.Walking;
	}

	public string GetDialogueKey()
	{
		return m_QuestGiver.PickDialogueLine();
	}

	public List<string> GetDialogueLines()
	{
		switch (m_QuestGiver.GetNpcState())
		{
			case QuestStatus.Available:
				// Before the dialogue is seen, an available quest gives Encounters; afterwards it
				// gives Events.
				return DialogueSeen == true ? m_QuestGiver.GetQuestData().Events : m_QuestGiver.GetQuestData().Encounters;
			case QuestStatus.TurnIn:
				return m_QuestGiver.GetQuestData().Hazards;
			case QuestStatus.InProgress:
				return m_QuestGiver.GetQuestData().Notes;
			default:
				// For other statuses, an NPC whose IsInCampaign check passes for
				// CampaignSave.eCampaigns.COUNT still gets the quest Notes. Otherwise the
				// QuestGiver's own lines are returned.
				if (m_NPCData.IsInCampaign(CampaignSave.eCampaigns.COUNT) == true)
				{
					return m_QuestGiver.GetQuestData().Notes;
				}
				
				return m_QuestGiver.GetDialogueLines();
		}
	}

	public NPC.QuestStatus GetQuestStatus()
	{
		return m_QuestGiver.GetNpcState();
	}

	public string GetQuestName()
	{
		return m_QuestGiver.GetQuestData().Name;
	}

	public DungeonRegistry.eDungeons GetQuestDungeon()
	{
		return m_QuestGiver.GetQuestDungeon();
	}
	
	public NpcProfile GetNpcData()
	{
		return m_NPCData;
	}

	public QuestGiver GetQuestGiver()
	{
		return m_QuestGiver;
	}
	
	public bool CanOfferQuest()
	{
		return m_QuestGiver.HasQuest();
	}

	public bool IsQuestComplete()
	{
		return m_QuestGiver.HasDialogueText();
    }
    
	public bool HasQuestProgress()
	{
        return m_QuestGiver.IsQuestTextMissing();
	}
	#endregion

	#region Cleaners
	public void Disable()
	{
		// Setting Disabled makes Update return early before anything else runs.
		m_State = NPC.NpcState.Disabled;
		Extensions.GeneralExtensions.Deactivate(this);
	}
	#endregion

	public enum NpcState
	{
		Idle = 0,
		Walking = 1,
		Talking = 2,
		Disabled = 3,
	}

	/// <summary>
	/// Only Available, TurnIn and InProgress have their own branches here, and None and Unavailable
	/// fall to the default cases.
	/// </summary>
	public enum QuestStatus
	{
		None = 0,
		Available = 1,
		TurnIn = 2,
		InProgress = 3,
		Unavailable = 4,
	}
}
