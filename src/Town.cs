/*
 * Runs the town street screen as a state machine over TownState. The party moves along one x axis
 * (ScrollPosition), and townsfolk built from the save stand or roam along it. Each frame, the
 * distance to the NPCs, the blacksmith spot, the exclamation spot and the doors decides which
 * context buttons show. Talks, quest accept or refuse, reward looting, the blacksmith shop and
 * door exits each switch the state, and SetStateIdle returns to Walking. BuildScreen must run
 * first, since it creates the timers, NPC list and context array that UpdateScreen relies on.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using Extensions;

public class Town : ScreenBase
{
	#region inspector properties

	public Shop v_Shop;
	public LootScreen v_Lootscreen;

	public GameObject v_ContainerTown;
	public GameObject v_Scrolling;
	public Door[] v_Doors;
	public CloudLayer v_Clouds;
	public CloudLayer v_ParalaxBackground;

	public Container v_Party;
	public Animation2D v_PartyLayment;
	public GameObject v_ContainerNPCs;

	// Interface bounds
	public GameObject v_Container_InterfaceFree;
	public GameObject v_Container_InterfaceTalking;
	public GameObject v_Container_InterfaceContext;

	// Interface buttons
	public tk2dButton v_Button_Context_Building;
	public tk2dButton v_Button_Context_BlacksmithShop;
	public tk2dButton v_Button_Context_ExclamationGuys;
	public tk2dButton[] v_Buttons_Context_NPCs;

	public tk2dButton v_Button_SykSelector;
	public tk2dButton v_Button_CtrlInp_MoveLeft;
	public tk2dButton v_Button_CtrlInp_MoveRight;
	public tk2dButton v_Button_Talkbox_Selector;

	public Talkbox v_Talkbox;

	public tk2dButton v_Button_QuestAccept;
	public tk2dButton v_Button_QuestRefuse;

	public Popup v_Popup_LeaveTown;
	public tk2dTextMesh v_Textmesh_LeaveTownText;
	public tk2dTextMesh v_Textmesh_LeaveTownDestination;

	public Transform v_MessageQuestAccepted;
	public tk2dTextMesh v_Textmesh_QuestAcceptedQuestName;
	public tk2dTextMesh v_Textmesh_QuestAcceptedDungeonName;

	#endregion

	#region properties

	/// <summary>
	/// Static, so the street position outlives the screen and is reused by the next BuildScreen.
	/// </summary>
	public static float ScrollPosition = 0f;

	/// <summary>
	/// Where the current walk ends, while Pf_OldScreenX holds where it began; UpdateScreen
	/// interpolates between the two.
	/// </summary>
	private float P_PlayerTargetX;
	private float Pf_OldScreenX;

	private Timer Pv_Timer_Moving;
	private Timer Pv_Timer_Walking;

	private SpeechBubble Pv_SpeechBubble_NPC;

	private List<CharacterHero> Pl_HeroesTalking;

	private List<NPC> Pl_NPCs_Talking;
	private bool Pb_TownTalkingFirst;

	private NPC Pv_NPC_Talking;

	/// <summary>
	/// COUNT means no door is pending; otherwise this door opens once the walk ends.
	/// </summary>
	private BuildingType Pe_Door_To_Open;

	private TownState Pe_State;

	private NPC[] Pa_NPCs_Context;

	private Timer Pv_Timer_Fading;

	private Boolean Pb_ShowCasinoOverLayTutorial;

	/// <summary>
	/// The door the party currently stands at, refreshed by UpdateEvaluateContext; COUNT means
	/// none.
	/// </summary>
	private BuildingType Pe_Door = BuildingType.COUNT;

	private static readonly float Pf_HEROY = 83f;
	private static readonly float Pf_STARTX = 30f;
	private static readonly float Pf_STREET_LEFT = 32f;
	private static readonly float Pf_WALKZONE = 720f;

	private static readonly float Pf_HEROZ = 80f;
	private static readonly float Pf_SECONDNPCX = 64f;
	private static readonly float Pf_LASTNPCX = 20f;
	private static readonly float Pf_BLACKSMITHX = 650f;

	private static readonly float Pf_CONTEXT_NPC_X_RANGE = 36f;
	private static readonly float Pf_CONTEXT_VIEWRANGE = 42;

	/// <summary>
	/// X offsets of the three heroes around ScrollPosition, also used to decide which way each hero
	/// faces a talking NPC.
	/// </summary>
	private static readonly float[] Paf_HERO_OFFSETX = {16f, 0f, -16f};

	private static readonly float Pf_NPCQUESTSPEED = 1f;
	private static readonly float Pf_WALKSPEED = 50f;

	private static readonly int Pf_CLOUDS_SPEED = 2;
	private static readonly float Pf_BUILDINGX = 494f;
	private static readonly float Pf_EXCLAMATIONGUYSX = 694f;
	private static readonly int Pf_NPCQUESTNPCMAX = 5;

	private static readonly float Pf_CONTEXT_DOORX_DIFFERENCE = 380f;

	/// <summary>
	/// A building set here before the screen loads makes BuildScreen start at that door's x, after
	/// which it is cleared.
	/// </summary>
	public static BuildingType PendingBuilding = BuildingType.COUNT;

	#endregion

	#region save

	/// <summary>
	/// Writes nothing until InitNPCs has built the NPC list. Otherwise it writes the rounded scroll
	/// position, then each NPC's rounded local x in list order.
	/// </summary>
	public override void SyncTownState(EncryptedFileWriter cv_Writer)
	{
		if (Pl_NPCs_Talking == null)
			return;


		cv_Writer.Write(Globals.RoundToInt(ScrollPosition));
		for (int i = 0; i < Pl_NPCs_Talking.Count; i++)
		{
			cv_Writer.Write(Globals.RoundToInt(Pl_NPCs_Talking[i].GetLocalPosition().x));
		}
	}

	#endregion

	#region events

	/// <summary>
	/// Resets talk and door state, then restores the street position from a continued save or a
	/// pending building before InitNPCs reads the remaining saved positions. The move and speech
	/// timers are created after InitNPCs but before any walk or talk starts, since both use them.
	/// An in-progress quest giver makes the party start at x 30 and talk to it at once. A position
	/// below -2000 sends the party toward the street start; otherwise the party stands where it
	/// was.
	/// </summary>
	protected override void BuildScreen()
	{
		Pv_NPC_Talking = null;
		Pe_Door_To_Open = BuildingType.COUNT;

		Pe_State = TownState.Walking;

		Pa_NPCs_Context = new NPC[v_Buttons_Context_NPCs.Length];

		Pv_SpeechBubble_NPC = null;

		v_MessageQuestAccepted.Deactivate();
		v_Talkbox.SetCallbacks(Talkbox_ActionButtonPressed, Talkbox_TalkFinished, null);
		v_Lootscreen.Deactivate();

		Pv_Timer_Fading = new Timer(Timer.eTimerModes.Once, 1f, false);
		Pb_ShowCasinoOverLayTutorial = false;
		InitHeroes();
		foreach (GameObject cv_CurObj in v_Party.v_Objects)
		{
			Animation2DRandom animation = cv_CurObj.GetComponent<Animation2DRandom>();
			if (animation != null)
				animation.StartRandomDelay();
		}
		// The party props appear only once the final battle can start.
		v_Party.SetVisible(GameSession.CanStartFinalBattle());
		v_PartyLayment.SetVisible(GameSession.CanStartFinalBattle());

		if (PendingRequest != null)
		{
			// A continued save reads back what SyncTownState wrote: the scroll position first, then
			// each NPC's x in InitNPCs.
			ScrollPosition = PendingRequest.ReadInt();
		} else if (PendingBuilding != BuildingType.COUNT){
			ScrollPosition = GetDoorPosX((int)PendingBuilding);
			PendingBuilding = BuildingType.COUNT;
		}

		UpdateSongOnScreen();
		v_Clouds.Initialize(Pf_CLOUDS_SPEED, string.Empty);
		v_ParalaxBackground.Initialize(-1f, string.Empty);
		v_ParalaxBackground.Pause();
		// The shop stock is built only when the save lacks either item list.
		if (GameSession.CurrentSave.BonusItems == null || GameSession.CurrentSave.StoredItems == null)
		{
			ItemFactory.InitializeShop();
		}

		RefreshItems(false);
		v_Shop.Deactivate();

		InitNPCs();
		Pv_Timer_Moving = new Timer(Timer.eTimerModes.Once, 1f, false);
		// Pause between speech lines: 1 + 2.5 = 3.5 seconds.
		Pv_Timer_Walking = new Timer(Timer.eTimerModes.Once, Pf_NPCQUESTSPEED + 2.5f, false);
		Pv_Timer_Walking.Restart();
		Pb_TownTalkingFirst = false;

		// Forced, so the talkbox closes even though no talk is running yet.
		HandleUpdateChangeStateToTalking(true);
		if (GetPlayerQuestNPC() != null)
		{
			ScrollPosition = Pf_STARTX;
			P_PlayerTargetX = Pf_OldScreenX = ScrollPosition;

			SetNewTargetHandlerTown(GetPlayerQuestNPC(), eTalkingModes.Npc);
		} else
		if (ScrollPosition < -2000f)
		{
			// With button navigation the party walks to the street's left limit; otherwise it
			// starts at x 0 and walks to x 390.
			if (ScreenBase.IsNavigationEnabled())
			{
				ScrollPosition = Pf_STREET_LEFT;
				Pf_OldScreenX = ScrollPosition;
				EvaluateNewTargetPosTown(Pf_STREET_LEFT);
			} else { 
				ScrollPosition = 0f;
				Pf_OldScreenX = ScrollPosition;
				EvaluateNewTargetPosTown(390f);
			}
		} else
		{
			Pf_OldScreenX = ScrollPosition;
			P_PlayerTargetX = Pf_OldScreenX;
			SetStateIdle();
		}
		UpdateScrolling();
		do_UpdateCameraHUDMove();

		// Button navigation swaps the selector button for the left and right move buttons.
		if (ScreenBase.IsNavigationEnabled())
		{
			v_Button_SykSelector.SetVisible(false);
			v_Button_CtrlInp_MoveLeft.SetVisible(true);
			v_Button_CtrlInp_MoveRight.SetVisible(true);
		} else { 
			v_Button_SykSelector.SetVisible(true);
			v_Button_CtrlInp_MoveLeft.SetVisible(false);
			v_Button_CtrlInp_MoveRight.SetVisible(false);
		}
	}

	/// <summary>
	/// Each town load recalculates hero stats and resets the health of living heroes, then fills
	/// the speech queue from the living heroes.
	/// </summary>
	private void InitHeroes()
	{
		Pl_HeroesTalking = new List<CharacterHero>();
		HookHeroEvents();
		foreach (CharacterHero cv_CurHero in Heroes)
		{
			cv_CurHero.SetBreakStunnedItemVisible(false);
			cv_CurHero.SetPassiveItemsVisible(false);
			cv_CurHero.AttachAnimationBehavior();
			cv_CurHero.RecalculateStats();
			if (cv_CurHero.IsAlive())
			{
				cv_CurHero.ResetHealth();
			}
		}
		InitHeroes_BeforeSpeaking();
	}

	/// <summary>
	/// Builds the townsfolk list from the saved Townsfolk, and creates that list first if the
	/// save has none. Layout of that list: index 0 is the blacksmith NPC, indices 1 to 5 are the
	/// walking townsfolk, and an optional last entry is the active quest giver. GetPlayerQuestNPC
	/// depends on that last slot.
	/// </summary>
	private void InitNPCs()
	{
		Pl_NPCs_Talking = new List<NPC>();

		if (GameSession.CurrentSave.Townsfolk == null)
		{
			GameSession.CurrentSave.Townsfolk = new List<QuestGiver>();
			if (!GameSession.CanStartFinalBattle())
			{
				// With seven rooms in the save, the NPC from FindCurrentNpc is the only chosen
				// quest giver and gets a random dungeon.
				if (GameSession.CurrentSave.Rooms.Count == 7)
				{
					QuestGiver first = GameSession.FindCurrentNpc();
					first.AssignRandomDungeon();
					GameSession.CurrentSave.Townsfolk.Add(first);
				} else
				{
					List<QuestGiver> liste = new List<QuestGiver>();
					int i;
					for (i = 0; i < GameSession.CurrentSave.QuestGivers.Count; i++)
					{
						if(GameSession.CurrentSave.QuestGivers[i].CanStartQuest())
							liste.Add(GameSession.CurrentSave.QuestGivers[i]);
					}

					// With no NPC able to start a quest, no quest is assigned and only filler
					// townsfolk are added below.
					if (!liste.IsEmpty<QuestGiver>())
					{
						// The first shuffled candidate starts a quest with COUNT passed as the
						// dungeon. The second is the first remaining candidate whose TryStartQuest
						// accepts the first one's dungeon, if any does.
						liste.Shuffle<QuestGiver>();

						QuestGiver first = liste.GetFirst<QuestGiver>();
						QuestGiver second = null;

						liste.RemoveAt(0);
						first.TryStartQuest(DungeonRegistry.eDungeons.COUNT); 
					
						if (!liste.IsEmpty<QuestGiver>())
						{
							for (i = 0; i < liste.Count; i++)
							{
								if (liste[i].TryStartQuest(first.GetQuestDungeon()))
								{
									second = liste[i];
									break;
								}
							}
						}

						GameSession.CurrentSave.Townsfolk.Add(first);
						if (second != null)
						{
							GameSession.CurrentSave.Townsfolk.Add(second);
						}
					}
				}
			}
			// Filler townsfolk are those without dialogue, not already chosen and not the active quest giver.
			List<QuestGiver> temp = new List<QuestGiver>();
			for (int i = 0; i < GameSession.CurrentSave.QuestGivers.Count; i++)
			{
				QuestGiver a_npc = GameSession.CurrentSave.QuestGivers[i];
				if (a_npc.HasNoDialogueText() && !GameSession.CurrentSave.Townsfolk.Contains(a_npc) && a_npc != GameSession.CurrentSave.ActiveQuestGiver)
				{
					temp.Add(a_npc);
				}
			}
			temp.Shuffle<QuestGiver>();

			// Fills up to five entries, indexing temp with the same i: with two quest givers
			// already chosen it adds temp[2], temp[3] and temp[4], so temp needs at least five
			// entries.
			for (int i = GameSession.CurrentSave.Townsfolk.Count; i < Pf_NPCQUESTNPCMAX; i++)
			{
				GameSession.CurrentSave.Townsfolk.Add(temp[i]);
			}
			GameSession.CurrentSave.Townsfolk.Shuffle<QuestGiver>();

			if (GameSession.CurrentSave.ActiveQuestGiver != null && GameSession.CurrentSave.ActiveQuestGiver.GetNpcState() == NPC.QuestStatus.InProgress)
			{
				GameSession.CurrentSave.Townsfolk.Add(GameSession.CurrentSave.ActiveQuestGiver);
			}
			// The blacksmith is inserted at index 0 after the shuffle, so the final order is
			// blacksmith, five townsfolk, then the optional active quest giver.
			GameSession.CurrentSave.Townsfolk.Insert(0, GameSession.FindNpcByName(NpcRegistry.BlacksmithPlace));
		}

		NPC q = PrefabManager.SpawnAndAttach(v_PrefabManager.v_Prefab_NPC).GetComponent<NPC>();
		q.SetParent(v_ContainerNPCs);
		// The first saved NPC x belongs to this entry and is read right after the scroll position.
		// Without a save it stands at the blacksmith x of 494 and does not roam.
		q.SetLocalPosition(PendingRequest != null ? PendingRequest.ReadInt() : Pf_BUILDINGX, 0f, -30f);
		q.Initialize(GameSession.CurrentSave.Townsfolk.GetFirst<QuestGiver>(), false, 0f, 0f);
		q.FaceDirection(eDirections.Left);
		q.HideVisuals();
		this.Pl_NPCs_Talking.Add(q);

		// Splits 20..650 into five bands 126 wide. Each walker starts at its band centre (83, 209,
		// 335, 461, 587) and roams 94.5 either side, clamped to the street: the first gets
		// 20..177.5 and the last 492.5..650.
		float a_step = (Pf_BLACKSMITHX - Pf_LASTNPCX) / Pf_NPCQUESTNPCMAX;
		float a_SpreadInMiddlePx = 0.75f;


		for (int i3 = 1; i3 <= Pf_NPCQUESTNPCMAX; i3++)
		{
			NPC npc = PrefabManager.SpawnAndAttach(v_PrefabManager.v_Prefab_NPC).GetComponent<NPC>();
			npc.SetParent(v_ContainerNPCs);

			float num = Pf_LASTNPCX + a_step * (0.5f + (i3 - 1));
			float input = num;
			// A continued save puts every walker back at its saved x, from where it roams in its
			// own range.
			if (PendingRequest != null)
			{
				input = PendingRequest.ReadInt();
			}

			// Z drops by 4 per walker: 0, -4, -8, -12, -16.
			npc.SetLocalPosition(input, 0f, -4f * (i3 - 1));
			npc.Initialize(GameSession.CurrentSave.Townsfolk[i3], true, 
				Globals.ClampFloat(num - a_step * a_SpreadInMiddlePx, Pf_LASTNPCX, Pf_BLACKSMITHX), 
				Globals.ClampFloat(num + a_step * a_SpreadInMiddlePx, Pf_LASTNPCX, Pf_BLACKSMITHX));
			this.Pl_NPCs_Talking.Add(npc);
		}
		// Only a sixth list entry, the active quest giver with a quest in progress, reaches this
		// spawn. It stands still at x 64 and is always the last NPC in the list.
		if (GameSession.CurrentSave.Townsfolk.Count > this.Pl_NPCs_Talking.Count)
		{
			NPC a2 = PrefabManager.SpawnAndAttach(v_PrefabManager.v_Prefab_NPC).GetComponent<NPC>();
			a2.SetParent(v_ContainerNPCs);
			a2.SetLocalPosition(Pf_SECONDNPCX, 0f, -1f);
			a2.Initialize(GameSession.CurrentSave.Townsfolk.Last<QuestGiver>(), false, Pf_SECONDNPCX, Pf_SECONDNPCX);
			this.Pl_NPCs_Talking.Add(a2);
		}
	}

	private void SetHeroWalkDirection(eDirections a_direction)
	{
		for (int i = 0; i < Heroes.Length; i++)
		{
			Heroes[i].animationBehavior.SetFacing(a_direction);
		}
	}

	private void SetHeroAnimation(BehaviorAnimation.eAnimations a_animation)
	{
		for (int i = 0; i < Heroes.Length; i++)
		{
			Heroes[i].animationBehavior.PlayAnimation(a_animation, 1, -1f);
		}
	}

	/// <summary>
	/// Music restarts once the mute timer from MuteMusicForSeconds runs out, even while paused;
	/// everything after that stops under the global pause.
	/// </summary>
	protected override void UpdateScreen()
	{
		if (Pv_Timer_Fading.IsComplete())
		{
			UpdateSongOnScreen();
		}

		if (Globals.pPause)
			return;
		
		switch (Pe_State)
		{
		case TownState.Shopping:
			break;
		case TownState.Looting:
			// Looting ends only when the loot screen reports that it has finished.
			if (v_Lootscreen.IsFinished())
			{
				AchievementManager.ProcessNpcs();
				SetStateIdle();
			}
			break;
		default:
			// A set LastLoadedScene is consumed once here and opens the blacksmith shop instead of
			// the normal walking update for that frame.
			if (ScreenBase.LastLoadedScene != eScenes.COUNT)
			{
				ScreenBase.LastLoadedScene = eScenes.COUNT;
				EventButtonContextBlacksmith();
			} else
			{
				UpdateHandlerMoveClick();
				if (Pv_Timer_Moving.IsRunning())
				{
					// Linear walk by timer progress, rounded: from 100 to 400 at progress 0.5 this
					// gives 250.
					ScrollPosition = Pf_OldScreenX + (P_PlayerTargetX - Pf_OldScreenX) * Pv_Timer_Moving.GetProgress();
					ScrollPosition = Globals.RoundToNearest(ScrollPosition);
					if (Pf_OldScreenX < P_PlayerTargetX)
					{
						SetHeroWalkDirection(eDirections.Right);
					} else
					{
						SetHeroWalkDirection(eDirections.Left);
					}
					SetHeroAnimation(BehaviorAnimation.eAnimations.LoopWalking);
				}
				// On arrival the position snaps to the target, and a pending door starts opening,
				// which moves the state to Leaving.
				if (Pv_Timer_Moving.IsComplete())
				{
					Pv_Timer_Moving.Stop();
					ScrollPosition = P_PlayerTargetX;
					SetHeroAnimation(BehaviorAnimation.eAnimations.LoopStanding);
					if (Pe_Door_To_Open != BuildingType.COUNT)
					{
						SetOpeningDoor();
					}
				}
				UpdateScrolling();
				// Speech plays only outside talks, when no NPC bubble is showing and the speech
				// pause has run out.
				if (Pe_State != TownState.Talking
				   && (Pv_SpeechBubble_NPC == null || !Pv_SpeechBubble_NPC.IsVisible())
				   && Pv_Timer_Walking.IsComplete())
				{
					UpdateHeroSpeech();
				}
				UpdateEvaluateContext();
				// The scene change waits until the chosen door is open and its animation has
				// stopped. The casino instead closes its door again and shows its message.
				if (Pe_State == TownState.Leaving
				   && Pe_Door_To_Open != BuildingType.COUNT
				   && v_Doors[(int)Pe_Door_To_Open].IsOpen() 
				   && !v_Doors[(int)Pe_Door_To_Open].IsAnimationPlaying())
				{
					switch (Pe_Door_To_Open)
					{
					case BuildingType.Tavern:
						EventExit_Tavern();
						break;
					case BuildingType.Temple:
						ChangeScene(eScenes.eSceneTemple, false, Fading.eFadingColors.Black, 0f);
						break;
					case BuildingType.Library:
						ChangeScene(eScenes.eSceneLibrary, false, Fading.eFadingColors.Black, 0f);
						break;
					case BuildingType.Casino:
						v_Doors[(int)Pe_Door_To_Open].Close();
						SetNewTargetHandlerTown(null, eTalkingModes.Casino);
						break;
					default:
						SetStateIdle();
						break;
					}
					Pe_Door_To_Open = BuildingType.COUNT;
				}
			}
			break;
		}

		// Move buttons are enabled only while walking; the comparison avoids re-setting them every
		// frame.
		if (ScreenBase.IsNavigationEnabled())
		{
			bool show = Pe_State == TownState.Walking;
			if (v_Button_CtrlInp_MoveLeft.IsEnabled() != show)
			{
				v_Button_CtrlInp_MoveLeft.SetButtonEnabled(show, true);
				v_Button_CtrlInp_MoveRight.SetButtonEnabled(show, true);
			}
		}		
	}

	/// <summary>
	/// The camera x is 160 - ScrollPosition clamped to -440..0, and the parallax layer moves at 0.6
	/// of that. Heroes stay at screen x 160 while the camera scrolls and slide only where the
	/// camera is clamped. At ScrollPosition 100 they sit at 100, and at 700 they sit at 260, which
	/// is 700 - 440.
	/// </summary>
	private void UpdateScrolling()
	{
		float num = -(ScrollPosition - 160f);
		num = Globals.ClampFloat(num, -440f, 0f);
		v_Scrolling.SetLocalX(num);
		v_ParalaxBackground.SetOffset(num * 0.6f);

		float heroOffSet = 160f;
		if (ScrollPosition < 160f)
		{
			heroOffSet = ScrollPosition;
		}
		if (ScrollPosition > 600f)
		{
			heroOffSet = 160f + ScrollPosition - 600f;
		}
		UpdateHeroPositions(heroOffSet);
	}

	/// <summary>
	/// Expects at least three heroes; each gets its x offset and a z 5 deeper than the hero before
	/// it.
	/// </summary>
	private void UpdateHeroPositions(float heroOffSet)
	{
		for (int i = 0; i < 3; i++)
		{
			this.Heroes[i].animationBehavior.SetLocalPosition(heroOffSet + Paf_HERO_OFFSETX[i], Pf_HEROY, Pf_HEROZ + 5f * i);
		}
	}

	/// <summary>
	/// Fills the context slots in list order with NPCs within 36 of the party, up to one per NPC
	/// button, and resets them to idle. It then checks the blacksmith spot (x 494), the exclamation
	/// spot (x 694) and the doors, in that order, each within 42. Only the door branch sets
	/// Pe_Door, and only to the first door in range.
	/// </summary>
	private void UpdateEvaluateContext()
	{
		this.Pa_NPCs_Context.ClearArray();
		int num = 0;
		for (int i = 0; i < this.Pl_NPCs_Talking.Count; i++)
		{
			NPC v_NPC = this.Pl_NPCs_Talking[i];
			if (Mathf.Abs(Town.ScrollPosition - v_NPC.GetLocalPosition().x) <= Town.Pf_CONTEXT_NPC_X_RANGE)
			{
				v_NPC.ResetToIdle();
				this.Pa_NPCs_Context[num] = v_NPC;
				num++;
				if (num >= this.v_Buttons_Context_NPCs.Length)
				{
					break;
				}
			}
		}
		for (int j = 0; j < this.Pa_NPCs_Context.Length; j++)
		{
			NPC Pv_NPC_Context = this.Pa_NPCs_Context[j];
			if (Pv_NPC_Context == null)
			{
				this.v_Buttons_Context_NPCs[j].Deactivate();
			} else
			{
				this.v_Buttons_Context_NPCs[j].Activate();
				this.v_Buttons_Context_NPCs[j].SetText(Pv_NPC_Context.GetDisplayName());
			}
		}
		this.Pe_Door = BuildingType.COUNT;
		if (Mathf.Abs(Town.ScrollPosition - Town.Pf_BUILDINGX) <= Town.Pf_CONTEXT_VIEWRANGE)
		{
			this.v_Button_Context_Building.Deactivate();
			this.v_Button_Context_BlacksmithShop.Activate();
			this.v_Button_Context_ExclamationGuys.Deactivate();
		} else if (Mathf.Abs(Town.ScrollPosition - Town.Pf_EXCLAMATIONGUYSX) <= Town.Pf_CONTEXT_VIEWRANGE)
		{
			this.v_Button_Context_Building.Deactivate();
			this.v_Button_Context_BlacksmithShop.Deactivate();
			this.v_Button_Context_ExclamationGuys.Activate();
		} else
		{
			for (int k = 0; k < this.v_Doors.Length; k++)
			{
				if (Mathf.Abs(Town.ScrollPosition - this.GetDoorPosX(k)) <= Town.Pf_CONTEXT_VIEWRANGE)
				{
					this.Pe_Door = (BuildingType)k;
					switch (this.Pe_Door)
					{
					case BuildingType.Tavern:
						this.v_Button_Context_Building.SetText(ScreenBase.LocalizeKey(TextKey.Town_Building_Tavern));
						break;
					case BuildingType.Casino:
						this.v_Button_Context_Building.SetText(ScreenBase.LocalizeKey(TextKey.Town_Building_Casino));
						break;
					case BuildingType.Temple:
						this.v_Button_Context_Building.SetText(ScreenBase.LocalizeKey(TextKey.Town_Building_Temple));
						break;
					case BuildingType.Library:
						this.v_Button_Context_Building.SetText(ScreenBase.LocalizeKey(TextKey.Town_Building_Library));
						break;
					}
					break;
				}
			}
			this.v_Button_Context_Building.SetVisible(this.Pe_Door != BuildingType.COUNT);
			this.v_Button_Context_BlacksmithShop.Deactivate();
			this.v_Button_Context_ExclamationGuys.Deactivate();
		}
	}

	/// <summary>
	/// Street x for the given door index, which is the door's local x plus 380. It serves both as
	/// the context range centre and as the walk target.
	/// </summary>
	private float GetDoorPosX(int index)
	{
		return v_Doors[index].GetLocalPosition().x + Pf_CONTEXT_DOORX_DIFFERENCE;
	}

	/// <summary>
	/// Walk time is the distance divided by 50 per second: walking from 100 to 400 takes 6 seconds.
	/// </summary>
	private void EvaluateNewTargetPosTown(float value)
	{
		Pf_OldScreenX = ScrollPosition;
		P_PlayerTargetX = Globals.RoundToNearest(value);
		float num = Mathf.Abs(P_PlayerTargetX - Pf_OldScreenX) / Pf_WALKSPEED;
		Pv_Timer_Moving.Play(num, 0f);
	}

	/// <summary>
	/// Alternates speakers: a hero line, then after the pause a random NPC in view, then the next
	/// hero. The hero queue refills with a new shuffle of the living heroes once it is empty. If no
	/// NPC is in view, the NPC turn passes without a line.
	/// </summary>
	private void UpdateHeroSpeech()
	{
		if (Pb_TownTalkingFirst)
		{
			List<NPC> groop = GetNPCWhichAreInGameFieldPos();
			if (!groop.IsEmpty<NPC>())
			{
				NPC random = groop.PickRandom<NPC>();
				this.Pv_SpeechBubble_NPC = random.v_SpeechBubble;
				this.Pv_SpeechBubble_NPC.ShowNpcText(random, 0f);
			}
			Pb_TownTalkingFirst = false;
			Pv_Timer_Walking.Restart();
		} else
		{
			this.Pv_SpeechBubble_NPC = Pl_HeroesTalking.GetFirst<CharacterHero>().v_SpeechBubble;
			Pv_SpeechBubble_NPC.PlayTownIdle();
			Pl_HeroesTalking.RemoveAt(0);
			if (Pl_HeroesTalking.IsEmpty<CharacterHero>())
			{
				this.InitHeroes_BeforeSpeaking();
			}
			Pb_TownTalkingFirst = true;
			Pv_Timer_Walking.Restart();
		}
	}

	private void InitHeroes_BeforeSpeaking()
	{
		Pl_HeroesTalking.Clear();
		for (int i = 0; i < Heroes.Length; i++)
		{
			if (Heroes[i].IsAlive())
			{
				Pl_HeroesTalking.Add(Heroes[i]);
			}
		}
		Pl_HeroesTalking.Shuffle<CharacterHero>();
	}

	/// <summary>
	/// An NPC counts as in view when its x plus the camera x lies between -2 and 322.
	/// </summary>
	private List<NPC> GetNPCWhichAreInGameFieldPos()
	{
		List<NPC> list = new List<NPC>();
		for (int i = 0; i < Pl_NPCs_Talking.Count; i++)
		{
			float x = Pl_NPCs_Talking[i].GetLocalPosition().x + v_Scrolling.GetLocalPosition().x;
			if (x >= -2f && x <= 322f)
			{
				list.Add(Pl_NPCs_Talking[i]);
			}
		}
		return list;
	}

	/// <summary>
	/// Returns to Walking with the free and context interfaces shown, dropping any pending door.
	/// </summary>
	private void SetStateIdle()
	{
		Pe_State = TownState.Walking;
		Pe_Door_To_Open = BuildingType.COUNT;
		v_MessageQuestAccepted.Deactivate();
		HideInterfaces();
		v_Container_InterfaceFree.Activate();
		v_Container_InterfaceContext.Activate();
		do_UpdateCameraHUDMove();
		UpdateEvaluateContext();
		SetHeroAnimation(BehaviorAnimation.eAnimations.LoopStanding);
	}

	/// <summary>
	/// Ignored while leaving or already talking. npcIndex picks a context slot filled by the last
	/// UpdateEvaluateContext, and only slots holding an NPC have an active button.
	/// </summary>
	private void SetNewStateTalking(int npcIndex)
	{
		if (Pe_State == TownState.Leaving)
		{
			return;
		}
		if (!HandleUpdateChangeStateToTalking(false))
		{
			return;
		}
		SetNewTargetHandlerTown(Pa_NPCs_Context[npcIndex], eTalkingModes.Npc);
	}

	/// <summary>
	/// Stops any walk where it is, so the party does not resume moving after the talk. A null NPC
	/// is only valid in the casino and exclamation modes.
	/// </summary>
	private void SetNewTargetHandlerTown(NPC a_targetNpc, Town.eTalkingModes talkingMode = Town.eTalkingModes.Npc)
	{
		if (Pv_SpeechBubble_NPC != null)
		{
			Pv_SpeechBubble_NPC.StartHiding();
		}
		Pe_State = TownState.Talking;
		Pe_Door_To_Open = BuildingType.COUNT;
		Pv_Timer_Moving.Stop();
		P_PlayerTargetX = ScrollPosition;
		SetHeroAnimation(BehaviorAnimation.eAnimations.LoopStanding);
		Pv_NPC_Talking = a_targetNpc;
		HideInterfaces();
		v_Container_InterfaceTalking.Activate();
		switch (talkingMode)
		{
		case Town.eTalkingModes.Npc:
			// The NPC's facing value is 0 when its x is at or below the party's x, and 1
			// otherwise. Each hero gets the opposite value, measured from its own offset x.
			Pv_NPC_Talking.SetTalking(true, (eDirections)((Pv_NPC_Talking.GetLocalPosition().x <= ScrollPosition) ? 0 : 1));
			// The accept offer appears only for an available quest that was not refused during the
			// current talk.
			bool doAddQuestAcceptButton = Pv_NPC_Talking.GetQuestStatus() == NPC.QuestStatus.Available && !Pv_NPC_Talking.DialogueSeen;
			v_Talkbox.StartNpcTalk(Pv_NPC_Talking, Talkbox.SpeakerKind.Npc, doAddQuestAcceptButton);
			for (int i = 0; i < Heroes.Length; i++)
			{
				BehaviorAnimation v_Animation = this.Heroes[i].animationBehavior;
				int num;
				if (Pv_NPC_Talking.GetLocalPosition().x <= ScrollPosition + Paf_HERO_OFFSETX[i])
				{
					num = 1;
				}
				else
				{
					num = 0;
				}
				v_Animation.SetFacing((eDirections)num);
			}
			break;
		case Town.eTalkingModes.Casino:
		{
			string a_text = string.Empty;
			// Fewer than seven roster heroes gives the early message. Otherwise the late message
			// shows, and the hero-count check runs when the talk ends.
			if (GameSession.CountRosterHeroes() < 7)
			{
				a_text = ScreenBase.LocalizeKey(TextKey.Town_CasinoMessageEarly);
			} else { 
				a_text = ScreenBase.LocalizeKey(TextKey.Town_CasinoMessageLate);
				Pb_ShowCasinoOverLayTutorial = true;
			}
			v_Talkbox.ShowStory(ScreenBase.LocalizeKey(TextKey.Town_CasinoName), a_text, false);
			break;
		}
		case Town.eTalkingModes.eExclamationGuys:
			v_Talkbox.ShowStory(ScreenBase.LocalizeKey(TextKey.Town_ExclamationGuysName), ScreenBase.LocalizeKey(TextKey.Town_ExclamationGuysMessage), false);
			break;
		}
	}
	/// <summary>
	/// Accept and refuse show only on the last line of an offer that is still open.
	/// </summary>
	private void Talkbox_ActionButtonPressed()
	{
		v_Button_QuestAccept.Deactivate();
		v_Button_QuestRefuse.Deactivate();
		if (Pv_NPC_Talking != null 
		    && this.v_Talkbox.IsOnLastLine() 
		    && Pv_NPC_Talking.GetQuestStatus() == NPC.QuestStatus.Available 
		    && !Pv_NPC_Talking.DialogueSeen)
		{
			v_Button_QuestAccept.Activate();
			v_Button_QuestRefuse.Activate();
		}
	}
	/// <summary>
	/// DialogueSeen is cleared, so a refused offer is made again next time. Talking to the
	/// in-progress quest giver completes the dungeon. Campaign NPCs only run the NPC achievement
	/// check, while others open the loot screen. The Looting state then keeps SetStateIdle from
	/// running until UpdateScreen sees the loot finished.
	/// </summary>
	private void Talkbox_TalkFinished()
	{
		if (Pv_NPC_Talking != null)
		{
			Pv_NPC_Talking.DialogueSeen = false;
			if(Pv_NPC_Talking == GetPlayerQuestNPC())
			{
				if (Pv_NPC_Talking.GetNpcData().IsInCampaign(CampaignSave.eCampaigns.COUNT))
				{
					AchievementManager.ProcessNpcs();
				}
				else
				{
					v_Lootscreen.SetHeroes(null);

					// The loot bonus grows with the NPC index: index 3 gives 1 + 3 ×
					// BaseDropChance.
					float sonderPoints = 1f + ItemFactory.BaseDropChance * Pv_NPC_Talking.GetQuestGiver().GetNpcIndex();
					v_Lootscreen.LoadItemNames(GetPlayerQuestNPC().GetQuestGiver().GetQuestData().Rewards, ItemFactory.ItemTier.Shop, sonderPoints);

					RefreshItems(true);
					Pe_State = TownState.Looting;
					v_Lootscreen.Show(false);
				}
				GameSession.CompleteDungeon();
				MuteMusicForSeconds(5f);
				ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.QuestFinished);
			} else
			{
				Pv_NPC_Talking.SetTalking(false, eDirections.Right);
			}
			if (Pe_State != TownState.Looting)
			{
				SetStateIdle();
			}
		} else { 
			SetStateIdle();
			if (Pb_ShowCasinoOverLayTutorial)
			{
				Pb_ShowCasinoOverLayTutorial = false;
				AchievementManager.ProcessHeroCount();
			}
		}
		Pv_NPC_Talking = null;
	}

	/// <summary>
	/// Closes the talkbox and returns true when no talk is running or the change is forced. During
	/// a talk it returns false, which makes callers ignore the input.
	/// </summary>
	private Boolean HandleUpdateChangeStateToTalking(bool doForceChange = false)
	{
		if (Pe_State != TownState.Talking || doForceChange)
		{
			this.v_Talkbox.Close();
			return true;
		}
		return false;
	}

	/// <summary>
	/// After the dungeon starts, every townsfolk quest still marked Available is reset and all
	/// quest markers are refreshed. The talk then reopens with the same NPC, and scores are saved.
	/// </summary>
	private void EventButtonQuestAcceptNew()
	{
		GameSession.StartDungeon(Pv_NPC_Talking.GetQuestGiver());
		foreach (QuestGiver current in GameSession.CurrentSave.Townsfolk)
		{
			if (current.GetNpcState() == NPC.QuestStatus.Available)
			{
				current.ResetQuest();
			}
		}
		foreach (NPC current2 in Pl_NPCs_Talking)
		{
			current2.UpdateQuestMarker();
		}
		SetNewTargetHandlerTown(Pv_NPC_Talking, eTalkingModes.Npc);

		v_MessageQuestAccepted.Activate();
		MuteMusicForSeconds(3f);

		ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.QuestAccepted);
		ScreenBase.RefreshUiElements();
		v_Textmesh_QuestAcceptedQuestName.SetText(Globals.Quote + Pv_NPC_Talking.GetQuestName() + Globals.Quote);
		v_Textmesh_QuestAcceptedDungeonName.SetText(GameSession.GetCurrentDungeon().GetDungeonData().Label);

		SaveManager.SaveScores();
	}

	private void EventButtonQuestRefuseNew()
	{
		// Marks the offer as refused, so the restarted talk shows no accept button until that talk
		// ends.
		Pv_NPC_Talking.DialogueSeen = true;
		SetNewTargetHandlerTown(Pv_NPC_Talking, eTalkingModes.Npc);
	}

	/// <summary>
	/// Pauses the game and picks one of four messages. Only when the current dungeon can be entered
	/// is button 2 shown and slot 1 left unraised.
	/// </summary>
	private void InitLeaveTownPopupAsNormal()
	{
		Globals.pPause = true;
		v_Popup_LeaveTown.Open();
		v_Popup_LeaveTown.Content.GetButton(3).Deactivate();
		
		bool deactivateSwitch = false;
		if (GameSession.CanStartFinalBattle())
		{
			v_Textmesh_LeaveTownText.SetText(ScreenBase.LocalizeKey(TextKey.Town_PopupLeave_GameFinished));
			v_Textmesh_LeaveTownDestination.SetText(string.Empty);
		} else if (GameSession.CurrentSave.ActiveQuestGiver == null)
		{
			v_Textmesh_LeaveTownText.SetText(ScreenBase.LocalizeKey(TextKey.Town_PopupLeave_NoQuest));
			v_Textmesh_LeaveTownDestination.SetText(string.Empty);
		} else {
			string DestinationmessageCanNotLeave = string.Empty; 
			if (!GameSession.CanEnterWithParty(ref DestinationmessageCanNotLeave))
			{
				v_Textmesh_LeaveTownText.SetText(DestinationmessageCanNotLeave);
				v_Textmesh_LeaveTownDestination.SetText(string.Empty);
			} else { 
				v_Textmesh_LeaveTownText.SetText(ScreenBase.LocalizeKey(TextKey.Town_PopupLeave_ToDestination));
				v_Textmesh_LeaveTownDestination.SetText(GameSession.GetCurrentDungeon().GetDungeonData().Label);
				deactivateSwitch = true;
			}
		}
		v_Popup_LeaveTown.SetSlotRaised(1, !deactivateSwitch);
		v_Popup_LeaveTown.Content.GetButton(2).SetVisible(deactivateSwitch);
	}

	/// <summary>
	/// Pauses the game, moves button 1, hides button 2 and shows button 3, which the normal popup
	/// hides.
	/// </summary>
	private void InitLeaveTownPopupAsFinal()
	{
		Globals.pPause = true;
		v_Popup_LeaveTown.Open();
		v_Textmesh_LeaveTownText.SetText(ScreenBase.LocalizeKey(TextKey.Town_PopupLeave_FinallyEndGame));
		v_Textmesh_LeaveTownDestination.SetText(string.Empty);
		v_Popup_LeaveTown.Content.GetButton(1).SetLocalPosition(50f, -30f);
		v_Popup_LeaveTown.Content.GetButton(2).Deactivate();
		v_Popup_LeaveTown.Content.GetButton(3).Activate();
	}

	private void do_UpdateCameraHUDMove()
	{

	}

	protected override void OnBeforeExit()
	{
		SaveManager.SaveStats();
	}

	private void HideInterfaces()
	{
		v_Container_InterfaceFree.Deactivate();
		v_Container_InterfaceTalking.Deactivate();
		v_Container_InterfaceContext.Deactivate();
	}

	private void SetOpeningDoor()
	{
		Pe_State = TownState.Leaving;
		HideInterfaces();
		v_Doors[(int)Pe_Door_To_Open].Open();
	}

	/// <summary>
	/// Relies on InitNPCs putting the active quest giver last. Returns the last NPC if its quest is
	/// in progress, else null.
	/// </summary>
	private NPC GetPlayerQuestNPC()
	{
		if (Pl_NPCs_Talking.Last<NPC>().GetQuestStatus() == NPC.QuestStatus.InProgress)
		{
			return Pl_NPCs_Talking.Last<NPC>();
		}
		return null;
	}

	private void EventExit_Tavern()
	{
		if (GameSession.CanStartFinalBattle())
		{
			InitLeaveTownPopupAsFinal();
		} else
		{
			ChangeScene(eScenes.eSceneTavern, false, Fading.eFadingColors.Black, 0f);
		}		
	}

	/// <summary>
	/// UpdateScreen calls UpdateSongOnScreen when this timer completes, which stops the timer and
	/// restarts the track.
	/// </summary>
	private void MuteMusicForSeconds(float a_duration)
	{
		ScreenBase.AudioControlInstance.MuteMusic();
		Pv_Timer_Fading.Play(a_duration, 0f);
	}

	/// <summary>
	/// Plays the party track once the final battle can start, and the town track before that.
	/// </summary>
	private void UpdateSongOnScreen()
	{
		Pv_Timer_Fading.Stop();
		if (GameSession.CanStartFinalBattle())
		{
			ScreenBase.AudioControlInstance.PlayMusic(AudioControl.eMusicTracks.Screen_Party);
		} else
		{
			ScreenBase.AudioControlInstance.PlayMusic(AudioControl.eMusicTracks.Screen_Town);

		}
	}

	/// <summary>
	/// Ignored while leaving, shopping or talking. The target is clamped to the walkable street
	/// 32..720, and any pending door is dropped, so a new click cancels a walk to a door.
	/// </summary>
	private void SetEvaluateNewQuestTargetCheck(float newCamX)
	{
		if (Pe_State == TownState.Leaving
		    || Pe_State == TownState.Shopping)
		{
			return;
		}
		if (!HandleUpdateChangeStateToTalking(false))
		{
			return;
		}
		float camX = Globals.ClampFloat(newCamX, Town.Pf_STREET_LEFT, Town.Pf_WALKZONE);
		EvaluateNewTargetPosTown(camX);
		Pe_Door_To_Open = BuildingType.COUNT;
	}

	/// <summary>
	/// Pressing a move button walks toward that end of the street. When neither is pressed during a
	/// plain walk, the target resets to the current position, which stops the party.
	/// </summary>
	private void UpdateHandlerMoveClick()
	{
		if (!ScreenBase.IsNavigationEnabled())
		{
			return;
		}
		if (ScreenBase.Current.InputController.GetPressedButton(false) == v_Button_CtrlInp_MoveLeft)
		{
			if (this.P_PlayerTargetX > Town.Pf_STREET_LEFT)
			{
				this.SetEvaluateNewQuestTargetCheck(Town.Pf_STREET_LEFT);
			}
		} else if (ScreenBase.Current.InputController.GetPressedButton(false) == v_Button_CtrlInp_MoveRight)
		{
			if (this.P_PlayerTargetX < Town.Pf_WALKZONE)
			{
				this.SetEvaluateNewQuestTargetCheck(Town.Pf_WALKZONE);
			}
		} else if (this.Pe_State == TownState.Walking
		           && this.Pv_Timer_Moving.IsRunning() 
		           && this.Pe_Door_To_Open == BuildingType.COUNT)
		{
			this.SetEvaluateNewQuestTargetCheck(Town.ScrollPosition);
		}
	}

	/// <summary>
	/// Priority order: the talkbox selector, then quest refuse, then the right move button.
	/// </summary>
	public override tk2dButton GetDefaultButton()
	{
		if (v_Button_Talkbox_Selector.IsTriggerable())
		{
			return v_Button_Talkbox_Selector;
		} else 
		if (v_Button_QuestRefuse.IsTriggerable())
		{
			return v_Button_QuestRefuse;
		} else
		{
			return v_Button_CtrlInp_MoveRight;	
		}
	}
	
	/// <summary>
	/// Mouse world x minus the camera offset gives the street x.
	/// </summary>
	public void EventClickTown()
	{
		SetEvaluateNewQuestTargetCheck(ScreenBase.GetMouseWorldPosition().x - v_Scrolling.GetLocalPosition().x);
	}

	public void EventContrInpMoveLeft()
	{
	}

	public void EventContrInpMoveRight()
	{
	}

	/// <summary>
	/// Walks to the door found by the last context check; UpdateScreen opens it on arrival.
	/// </summary>
	public void EventButtonContextBuilding()
	{
		if (Pe_State == TownState.Leaving)
			return;

		if (!this.HandleUpdateChangeStateToTalking(false))
			return;

		Pe_Door_To_Open = Pe_Door;
		EvaluateNewTargetPosTown(GetDoorPosX((int)Pe_Door_To_Open));
	}

	/// <summary>
	/// Hides the town and switches to Shopping, which UpdateScreen leaves alone until
	/// EventShopClosed restores Walking.
	/// </summary>
	public void EventButtonContextBlacksmith()
	{
		if (Pe_State == TownState.Leaving)
			return;

		if (!this.HandleUpdateChangeStateToTalking(false))
			return;

		Pe_Door_To_Open = BuildingType.COUNT;
		HideInterfaces();
		v_ContainerTown.Deactivate();

		ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.SwitchToggle);

		Pe_State = TownState.Shopping;
		if (Pv_SpeechBubble_NPC != null && Pv_SpeechBubble_NPC.IsVisible())
		{
			Pv_SpeechBubble_NPC.StartHiding();
		}
		for (int i = 0; i < Heroes.Length; i++)
		{
			Heroes[i].animationBehavior.Stop();
		}
		// The stored item list is passed by reference, so the shop can replace the save's list.
		v_Shop.Open(ref GameSession.CurrentSave.StoredItems, ScreenBase.LocalizeKey(TextKey.Shop_Blacksmith), "Blacksmith_1");
	}

	public void EventButtonContextExclamationGuys()
	{
		if (Pe_State == TownState.Leaving)
			return;
		if (!this.HandleUpdateChangeStateToTalking(false))
			return;

		Pe_Door_To_Open = BuildingType.COUNT;
		SetNewTargetHandlerTown(null, eTalkingModes.eExclamationGuys);
	}

	public void EventButtonContextNPC1()
	{
		SetNewStateTalking(0);
	}

	public void EventButtonContextNPC2()
	{
		SetNewStateTalking(1);
	}

	public void EventButtonContextNPC3()
	{
		SetNewStateTalking(2);
	}

	public void EventButtonLeaveTown()
	{
		if (Pe_State == TownState.Leaving)
			return;
		InitLeaveTownPopupAsNormal();
	}

	public void EventButtonInventory()
	{
		if (Pe_State == TownState.Leaving)
			return;

		this.SetHeroAnimation(BehaviorAnimation.eAnimations.LoopStanding);

		SaveManager.SaveScores();
		this.ChangeScene(eScenes.eSceneInventory, false, Fading.eFadingColors.Black, 0f);
	}

	public void EventButtonPopupLeaveTownGo()
	{
		GameSession.ExitToOverland();
	}

	public void EventButtonQuestAccept()
	{
		EventButtonQuestAcceptNew();
	}

	public void EventButtonQuestRefuse()
	{
		EventButtonQuestRefuseNew();
	}

	/// <summary>
	/// Items are forwarded to the shop only while shopping.
	/// </summary>
	protected override void EventSelectItem(Item a_item)
	{
		if (this.Pe_State == TownState.Shopping)
		{
			v_Shop.EventSelectItem(a_item);
		}
	}

	public override void EventShopClosed()
	{
		v_ContainerTown.Activate();
		SetStateIdle();

	}

	public void EventButtonFinalEndGame()
	{
		GameSession.FinishDungeon(CampaignSave.Tier.Medium);
	}

	/// <summary>
	/// Also closes door 0, which is Tavern in BuildingType order.
	/// </summary>
	public void EventButtonPopupLeaveTownCancel()
	{
		v_Popup_LeaveTown.Close(false);
		SetStateIdle();
		v_Doors[0].Close();
	}

	/// <summary>
	/// Back acts by state. While walking, it opens the pause menu only if TryCloseAll returns true.
	/// In a talk, it refuses when input is awaited and otherwise advances. While leaving, it does
	/// nothing.
	/// </summary>
	public override void EventSystemButtonBack()
	{
		switch (Pe_State)
		{
		case TownState.Walking:
			if (Popup.TryCloseAll())
			{
				EventButtonPause();
			}
			break;
		case TownState.Talking:
			if (v_Talkbox.IsWaitingForInput())
			{
				EventButtonQuestRefuseNew();
			} else
			{
				v_Talkbox.EventTalkAdvance();
			}
			break;
		case TownState.Leaving:
			break;
		case TownState.Shopping:
			v_Shop.EventButtonShopBack();
			break;
		case TownState.Looting:
			v_Lootscreen.EventSkipLoot();
			break;
		}
	}

	#endregion

	#region enums

	/// <summary>
	/// Walking is the idle state; Shopping and Looting suspend the street update in UpdateScreen.
	/// </summary>
	private enum TownState
	{
		Walking,
		Talking,
		Leaving,
		Shopping,
		Looting
	}

	private enum eTalkingModes
	{
		Npc,
		Casino,
		eExclamationGuys
	}
	/// <summary>
	/// COUNT doubles as "no building" in the door fields and in PendingBuilding.
	/// </summary>
	public enum BuildingType
	{
		Tavern,
		Casino,
		Temple,
		Library,
		COUNT
	}

#endregion
}
