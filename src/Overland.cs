/*
 * Runs the overland journey between town and a dungeon: BuildScreen restores or creates three
 * events from the save, places heroes, path nodes and dungeon markers, and UpdateScreen then steps
 * through a small state machine (Starting, Walking, Stopped, Looting, Arriving). While walking,
 * the decoration floor scrolls under the heroes; each event stops the walk when it reaches the
 * stop X and opens a dialogue. Finishing a dialogue advances the save's Area and leads to loot, a
 * battle or an inventory popup. The map marker's position is derived from how far the first event
 * has scrolled. After the last event the heroes walk off and the screen leaves.
 */
using System.Collections.Generic;
using UnityEngine;
using Extensions;

public class Overland : ScreenBase
{
	public GameObject v_Prefab_OverlandDeco;
	public GameObject v_Prefab_OverlandEvent;
	public GameObject v_Prefab_OverlandNode;
	public Decoy[] v_Decoys;
	public LootScreen v_Lootscreen;
	public GameObject v_ContainerHeroes;
	public Transform v_ContainerDecoFloor;
	public GameObject v_ContainerPath;
	public GameObject v_ContainerPathSpace;
	public GameObject v_InterfaceEvent;
	public Talkbox v_Talkbox;
	public CloudLayer v_Clouds;
	public CloudLayer[] v_ScrollingBackgrounds;
	public tk2dTextMesh v_DestinationTitle;
	public tk2dSprite v_MarkerHeroes;
	public tk2dSprite v_MarkerDungeon;
	public tk2dSpriteCollection v_Atlas;
	public Popup v_Popup_Inventory;

	/// <summary>
	/// Holds the monsters for the battle scene that a Summon step opens; GenerateEvents clears it
	/// when a new set of events is rolled.
	/// </summary>
	public static EnemyGroup PendingBattle;

	private OverlandDirection e_Direction;
	private OverlandState e_Mode;
	private List<OverlandDeco> v_Decos;
	/// <summary>
	/// Set to +1 for Right and -1 for Left, and used to multiply every speed so floor, backgrounds
	/// and wind move the same way.
	/// </summary>
	private float n_ScrollingDirection;
	private PointCollection v_Path;
	private List<OverlandEvent> v_Events;
	private float n_EventStartX;
	private float n_EventEndX;
	/// <summary>
	/// Running local X of the decoration floor, advanced each Walking frame and written back to the
	/// container.
	/// </summary>
	private float n_FloorX;

	private readonly Vector2 v_HeroesMarkerStart = new Vector2(154f, 56f);
	private readonly float[] n_HeroOffsets = new float[] { 20f, 0f, -20f };
	private readonly float n_LeftX = -200f;
	private readonly float n_RightX = 200f;
	/// <summary>
	/// An event counts as reached once its world X crosses this distance from the centre (-36 for
	/// Right, 36 for Left).
	/// </summary>
	private readonly float n_EventStopX = 36f;
	private readonly float n_WalkDuration = 2f;
	private readonly float n_WalkSpeed = 60f;
	private readonly float n_CloudSpeed = 3f;
	private readonly float[] n_BackgroundOffsets = new float[] { 44f, 38f, 30f, 12f, 4f };
	private readonly Vector2 v_MarkerOffset = new Vector2(0f, 4f);
	private readonly int n_DecoCount = 15;

	private static readonly int n_EventCount = 3;
	private static readonly string t_DungeonSpritePrefix = "Overland_Dungeon_";

	/// <summary>
	/// Writes the current event's chosen option, or -1 when Area maps to no event. BuildScreen
	/// treats a value read from PendingRequest that is 0 or more as a choice to resume.
	/// </summary>
	public override void SyncTownState(EncryptedFileWriter v_Writer)
	{
		if (GetOverlandEvent() != null)
		{
			v_Writer.Write(GetOverlandEvent().GetChoiceIndex());
		}
		else
		{
			v_Writer.Write(-1);
		}
	}

	protected override void BuildScreen()
	{
		HookHeroEvents();
		n_FloorX = v_ContainerDecoFloor.GetLocalPosition().x;

		// A quest giver in TurnIn state makes the trip run Left; every other state runs Right.
		if (GameSession.CurrentSave.ActiveQuestGiver.GetNpcState() == NPC.QuestStatus.TurnIn)
		{
			e_Direction = OverlandDirection.Left;
		}
		else
		{
			e_Direction = OverlandDirection.Right;
		}

		bool b_FreshStart = GameSession.CurrentSave.Area == EventProgress.NoProgress;

		v_Lootscreen.Deactivate();
		// An Area past FirstEvent means the heroes are already on the road and skip the walk-in. A
		// pending choice below can still override this to Stopped.
		e_Mode = GameSession.CurrentSave.Area > EventProgress.FirstEvent ? OverlandState.Walking : OverlandState.Starting;
		n_ScrollingDirection = e_Direction == OverlandDirection.Right ? 1f : -1f;
		v_InterfaceEvent.Deactivate();

		v_Talkbox.SetCallbacks(new Talkbox.CompletionHandler(HandleEvent1Text), new Talkbox.CompletionHandler(HandleEvent2Text), new Talkbox.OptionSelectedHandler(HandleTalkboxCompleted));

		// A non-negative choice resumes the screen halted at the current event, with that option
		// already chosen in the dialogue.
		int i_Choice = -1;
		if (PendingRequest != null)
		{
			i_Choice = PendingRequest.ReadInt();
			if (i_Choice >= 0)
			{
				e_Mode = OverlandState.Stopped;
			}
		}

		SetupHeroes();

		// Backgrounds scroll at per-layer speeds scaled by direction, so Right gives 44, 38, 30,
		// 12 and 4. They stay paused until l_Walk resumes them.
		v_Clouds.Initialize(n_CloudSpeed, string.Empty);
		for (int i = 0; i < v_ScrollingBackgrounds.Length; i++)
		{
			v_ScrollingBackgrounds[i].Initialize(n_BackgroundOffsets[i] * n_ScrollingDirection, string.Empty);
			v_ScrollingBackgrounds[i].Pause();
		}

		v_DestinationTitle.SetText(GameSession.GetCurrentDungeon().GetDungeonData().Label);
		SetupPath();

		if (GameSession.CurrentSave.Events == null)
		{
			GameSession.CurrentSave.Events = new List<EventCatalog.eEvents>();
		}
		// New events are rolled on a fresh trip or when the save holds fewer than three, because
		// SpawnEvents reads the last three entries.
		if (b_FreshStart || GameSession.CurrentSave.Events.Count < n_EventCount)
		{
			GenerateEvents();
		}

		SpawnEvents();
		SpawnDecos();

		ScreenBase.AudioControlInstance.PlayMusic(AudioControl.eMusicTracks.Screen_Overland);
		UpdateHeroesMarker(true);

		if (i_Choice >= 0)
		{
			l_Event(i_Choice);
		}
		else if (e_Mode == OverlandState.Walking)
		{
			l_Walk();
		}
	}

	/// <summary>
	/// Appends three events to the save's Events list and resets Area to FirstEvent. Seen events
	/// are shuffled and go first in the pool, unseen shuffled events go after them, and PopLast
	/// takes from the end, so unseen events are drawn first. A candidate is kept only if its first
	/// tag differs from every event already picked. If the pool runs out first, the rest are filled
	/// with random values that skip the tag check.
	/// </summary>
	private void GenerateEvents()
	{
		GameSession.CurrentSave.Area = EventProgress.FirstEvent;
		PendingBattle = null;

		List<EventCatalog.eEvents> v_Pool = new List<EventCatalog.eEvents>();
		List<EventCatalog.eEvents> v_Unseen = new List<EventCatalog.eEvents>();
		List<EventCatalog.eEvents> v_Seen = new List<EventCatalog.eEvents>();

		for (int i = 0; i < 82; i++)
		{
			EventCatalog.eEvents e_Event = (EventCatalog.eEvents)i;
			if (!GameSession.CurrentSave.Events.Contains(e_Event))
			{
				v_Unseen.Add(e_Event);
			}
		}
		for (int i = 0; i < 82; i++)
		{
			EventCatalog.eEvents e_Event = (EventCatalog.eEvents)i;
			if (GameSession.CurrentSave.Events.Contains(e_Event))
			{
				v_Seen.Add(e_Event);
			}
		}

		v_Unseen.Shuffle();
		v_Seen.Shuffle();
		v_Pool.AddRange(v_Seen);
		v_Pool.AddRange(v_Unseen);

		// Any value missing from the pool is inserted at the front, where PopLast reaches it last.
		for (int i = 0; i < 82; i++)
		{
			EventCatalog.eEvents e_Event = (EventCatalog.eEvents)i;
			if (!v_Pool.Contains(e_Event))
			{
				v_Pool.Insert(0, e_Event);
			}
		}

		List<EventCatalog.eEvents> v_Picked = new List<EventCatalog.eEvents>();
		while (v_Picked.Count < n_EventCount)
		{
			if (v_Pool.IsEmpty())
			{
				break;
			}
			EventCatalog.eEvents e_Candidate = v_Pool.PopLast();
			bool b_Unique = true;
			foreach (EventCatalog.eEvents e_Other in v_Picked)
			{
				if (EventCatalog.GetEntry(e_Candidate).Tags.GetFirst() == EventCatalog.GetEntry(e_Other).Tags.GetFirst())
				{
					b_Unique = false;
					break;
				}
			}
			if (b_Unique)
			{
				v_Picked.Add(e_Candidate);
			}
		}
		while (v_Picked.Count < n_EventCount)
		{
			v_Picked.Add((EventCatalog.eEvents)RandomUtil.RandomIntInRange(0, 82));
		}

		// Entries from earlier trips stay in the list, and these three become the last ones, which
		// is where SpawnEvents looks.
		GameSession.CurrentSave.Events.AddRange(v_Picked);
	}

	/// <summary>
	/// Puts the three heroes in the heroes container, facing the travel direction. When Starting,
	/// each hero begins off to one side and walks to its offset over 2 seconds; for Right, hero 0
	/// goes from 220 to 20. Otherwise heroes are placed at their offsets directly.
	/// </summary>
	private void SetupHeroes()
	{
		float n_StartX = 0f;
		switch (e_Direction)
		{
			case OverlandDirection.Left:
				n_StartX = n_LeftX;
				break;
			case OverlandDirection.Right:
				n_StartX = n_RightX;
				break;
		}
		float n_Duration = n_WalkDuration;

		for (int i = 0; i < 3; i++)
		{
			CharacterHero v_Hero = Heroes[i];
			v_Hero.SetBreakStunnedItemVisible(false);
			v_Hero.SetPassiveItemsVisible(false);
			v_Hero.SetParent(v_ContainerHeroes);
			v_Hero.SetLocalPosition(0f, 0f, 0f);
			v_Hero.AttachAnimationBehavior();
			v_Hero.AttachMoveBehavior();
			v_Hero.animationBehavior.PlayAnimation(BehaviorAnimation.eAnimations.LoopWalking, 1, -1f);
			v_Hero.animationBehavior.SetFacing(e_Direction == OverlandDirection.Left ? eDirections.Left : eDirections.Right);
			if (e_Mode == OverlandState.Starting)
			{
				v_Hero.SetLocalX(n_StartX + n_HeroOffsets[i]);
				v_Hero.moveBehavior.MoveTo(n_HeroOffsets[i], n_Duration);
			}
			else
			{
				v_Hero.SetLocalX(n_HeroOffsets[i]);
			}
		}
	}

	/// <summary>
	/// Point 0 of the dungeon path is the dungeon's map location, so the dungeon marker goes there
	/// and nodes are spawned from index 1. Point 0 is then removed, and the list is reversed for
	/// Left so that index 0 is always where the walk begins.
	/// </summary>
	private void SetupPath()
	{
		v_Path = EventCatalog.GetDungeonPath(GameSession.GetCurrentDungeon().Dungeon);
		for (int i = 1; i < v_Path.Points.Count; i++)
		{
			// For the Space dungeon, nodes for indexes below 12 are not placed, and
			// v_ContainerPathSpace is shown instead.
			if (GameSession.GetCurrentDungeon().Dungeon == DungeonRegistry.eDungeons.Space && i < 12)
			{
				continue;
			}
			tk2dSprite v_Node = (Object.Instantiate(v_Prefab_OverlandNode) as GameObject).GetComponent<tk2dSprite>();
			v_Node.SetParent(v_ContainerPath);
			v_Node.SetLocalZ(0f);
			v_Node.SetLocalPosition(v_Path.Points[i]);
		}

		v_MarkerDungeon.SetLocalPosition(v_Path.Points.GetFirst());
		if (GameSession.GetCurrentDungeon().Dungeon == DungeonRegistry.eDungeons.Space)
		{
			v_ContainerPathSpace.Activate();
			v_MarkerDungeon.Deactivate();
		}
		else
		{
			v_ContainerPathSpace.Deactivate();
		}
		v_MarkerDungeon.SetSprite(t_DungeonSpritePrefix + GameSession.GetCurrentDungeon().Dungeon.ToString());

		v_Path.Points.RemoveAt(0);
		if (e_Direction == OverlandDirection.Left)
		{
			v_Path.Points.Reverse();
		}

		Vector2 v_PathStart = v_Path.Points.GetFirst();
		if (e_Direction == OverlandDirection.Left)
		{
			v_MarkerHeroes.SetLocalPosition(v_HeroesMarkerStart + v_MarkerOffset);
		}
		else
		{
			v_MarkerHeroes.SetLocalPosition(v_PathStart + v_MarkerOffset);
		}

		// Clones the dungeon marker once for each other dungeon value below 14, except the current
		// one and Overland. The clone is activated because the source may have been deactivated
		// for Space.
		for (DungeonRegistry.eDungeons e_Dungeon = DungeonRegistry.eDungeons.AncientTemple; (int)e_Dungeon < 14; e_Dungeon++)
		{
			if (e_Dungeon != GameSession.GetCurrentDungeon().Dungeon && e_Dungeon != DungeonRegistry.eDungeons.Overland)
			{
				tk2dSprite v_Marker = (Object.Instantiate(v_MarkerDungeon.gameObject) as GameObject).GetComponent<tk2dSprite>();
				v_Marker.SetParent(v_MarkerDungeon.transform.parent);
				v_Marker.Activate();
				v_Marker.SetSprite(t_DungeonSpritePrefix + e_Dungeon.ToString());
				// Space uses a fixed marker position instead of the first point of its path.
				if (e_Dungeon == DungeonRegistry.eDungeons.Space)
				{
					v_Marker.SetLocalPosition(279f, 56f);
				}
				else
				{
					v_Marker.SetLocalPosition(EventCatalog.GetDungeonPath(e_Dungeon).Points.GetFirst());
				}
				v_Marker.SetLocalZ(v_MarkerDungeon.GetLocalPosition().z);
			}
		}
	}

	/// <summary>
	/// Spaces the three events 400 apart along the floor. For Right, spacing is -400 and the start
	/// is -200, so a fresh trip places them at -200, -600 and -1000, and n_EventEndX is -200 + 1200
	/// = 1000. The static TreeAnimations list is rebuilt each time with every event's animation.
	/// </summary>
	private void SpawnEvents()
	{
		OverlandDeco.TreeAnimations = new List<Animation2D>();

		float n_Spacing = (n_RightX - n_LeftX) * (e_Direction == OverlandDirection.Left ? 1f : -1f);
		n_EventStartX = e_Direction == OverlandDirection.Left ? n_RightX : n_LeftX;
		n_EventEndX = n_EventStartX - n_Spacing * n_EventCount;

		float n_FirstX = n_EventStartX;
		// Resuming while stopped puts the current event exactly at the stop X. For Right at
		// SecondEvent, the first X is -36 + 400 = 364, so event 2 lands at -36.
		if (e_Mode == OverlandState.Stopped)
		{
			n_FirstX = e_Direction == OverlandDirection.Left ? n_EventStopX : -n_EventStopX;
			switch (GameSession.CurrentSave.Area)
			{
				case EventProgress.SecondEvent:
					n_FirstX -= n_Spacing;
					break;
				case EventProgress.ThirdEvent:
					n_FirstX -= n_Spacing * 2f;
					break;
			}
		}
		else if (GameSession.CurrentSave.Area > EventProgress.FirstEvent)
		{
			// Resuming a walk puts the last finished event just past the stop X. For Right at
			// ThirdEvent, the first X is 436, so event 2 sits at 36 and event 3 at -364.
			n_FirstX = e_Direction == OverlandDirection.Left ? -n_EventStopX : n_EventStopX;
			switch (GameSession.CurrentSave.Area)
			{
				case EventProgress.ThirdEvent:
					n_FirstX -= n_Spacing;
					break;
				case EventProgress.FourthEvent:
					n_FirstX -= n_Spacing * 2f;
					break;
			}
		}

		v_Events = new List<OverlandEvent>();
		for (int i = 0; i < n_EventCount; i++)
		{
			EventCatalog.eEvents e_Event = GameSession.CurrentSave.Events[GameSession.CurrentSave.Events.Count - n_EventCount + i];
			float n_X = n_FirstX + n_Spacing * i;
			OverlandEvent v_Event = (Object.Instantiate(v_Prefab_OverlandEvent) as GameObject).GetComponent<OverlandEvent>();
			v_Event.name = "Event" + (i + 1).ToString();
			v_Event.SetParent(v_ContainerDecoFloor);
			v_Event.SetupEvent(EventCatalog.GetEntry(e_Event), n_ScrollingDirection, n_X);
			v_Events.Add(v_Event);
			OverlandDeco.TreeAnimations.Add(v_Event.v_Animation);
		}
	}

	/// <summary>
	/// Collects every atlas sprite whose name starts with "Floor" and ends with "_1" into the
	/// static list that OverlandDeco reads, then spawns 15 decos, each given its index.
	/// </summary>
	private void SpawnDecos()
	{
		OverlandDeco.AnimationNames = new List<string>();
		for (int i = 0; i < v_Atlas.spriteCollection.spriteDefinitions.Length; i++)
		{
			string t_Name = v_Atlas.spriteCollection.spriteDefinitions[i].name;
			if (t_Name.StartsWith("Floor") && t_Name.EndsWith("_1"))
			{
				OverlandDeco.AnimationNames.Add(t_Name);
			}
		}

		v_Decos = new List<OverlandDeco>();
		for (int i = 0; i < n_DecoCount; i++)
		{
			OverlandDeco v_Deco = (Object.Instantiate(v_Prefab_OverlandDeco) as GameObject).GetComponent<OverlandDeco>();
			v_Deco.SetParent(v_ContainerDecoFloor);
			v_Deco.Setup(i, n_ScrollingDirection);
			v_Decos.Add(v_Deco);
		}
	}

	protected override void UpdateScreen()
	{
		if (Globals.pPause)
		{
			return;
		}

		switch (e_Mode)
		{
			// The marker follows the heroes' walk-in progress. Walking begins once the first hero
			// stops moving.
			case OverlandState.Starting:
				UpdateHeroesMarkerWalking();
				if (!Heroes.GetFirst().moveBehavior.IsMoving())
				{
					l_Walk();
				}
				break;
			case OverlandState.Walking:
				// Scrolls at 60 units per second along the travel direction. Events and decos
				// check whether they have gone offscreen.
				n_FloorX += Time.smoothDeltaTime * n_WalkSpeed * n_ScrollingDirection;
				v_ContainerDecoFloor.SetLocalX(n_FloorX);
				foreach (OverlandEvent v_Event in v_Events)
				{
					v_Event.CheckOffscreen();
				}
				foreach (OverlandDeco v_Deco in v_Decos)
				{
					v_Deco.CheckOffscreen();
				}
				// The marker update, which can stop the walk, runs only while no fade is in
				// progress.
				if (Fader.IsIdle())
				{
					UpdateHeroesMarker(false);
				}
				break;
			case OverlandState.Stopped:
				break;
			// Once the loot screen is closed or finished and no popup is open, the inventory popup
			// opens. The popup check keeps it from reopening every frame.
			case OverlandState.Looting:
				if (!v_Lootscreen.IsActive() || v_Lootscreen.IsFinished())
				{
					if (Popup.GetTopMostActivePopup() == null)
					{
						l_Popup_Inventory();
					}
				}
				break;
			case OverlandState.Arriving:
				UpdateHeroesMarkerWalking();
				if (!Heroes.GetFirst().moveBehavior.IsMoving())
				{
					l_LeaveOverland();
				}
				break;
		}
	}

	/// <summary>
	/// Maps the first event's scroll distance to a 0..1 progress value and places the marker along
	/// the path. With 5 points and progress 0.6, the position is 2.4, so the marker sits 40% of the
	/// way from point 2 to point 3; progress 1 gives index 4, which uses the last point. b_Initial
	/// only positions the marker, without starting any event or arrival.
	/// </summary>
	private void UpdateHeroesMarker(bool b_Initial = false)
	{
		float n_Progress = Globals.ClampUnit(Mathf.Abs(n_EventStartX - v_Events.GetFirst().GetWorldX()) / Mathf.Abs(n_EventEndX - n_EventStartX));
		int i_Count = v_Path.Points.Count;
		float n_Position = n_Progress * (i_Count - 1);
		int i_Index = Mathf.FloorToInt(n_Position);
		float n_Fraction = n_Position - i_Index;

		if (i_Index >= i_Count - 1)
		{
			v_MarkerHeroes.SetLocalPosition(v_Path.Points.Last());
		}
		else
		{
			v_MarkerHeroes.SetLocalPosition(Globals.Lerp(v_Path.Points[i_Index], v_Path.Points[i_Index + 1], n_Fraction));
		}
		v_MarkerHeroes.Translate(v_MarkerOffset);

		if (!b_Initial)
		{
			// At FourthEvent, all three events are done, so the walk runs until progress reaches 1
			// and the heroes arrive. Before that, the walk halts when the current event crosses
			// the stop X.
			if (GameSession.CurrentSave.Area == EventProgress.FourthEvent)
			{
				if (n_Progress >= 1f)
				{
					l_Arrive();
				}
			}
			else if (e_Direction == OverlandDirection.Right ? GetOverlandEvent().GetWorldX() >= -n_EventStopX : GetOverlandEvent().GetWorldX() <= n_EventStopX)
			{
				l_Event(-1);
			}
		}
	}

	/// <summary>
	/// During walk-in and walk-out, the marker is lerped by the first hero's move progress between
	/// the start or end of the path and either the dungeon marker or v_HeroesMarkerStart, depending
	/// on direction.
	/// </summary>
	private void UpdateHeroesMarkerWalking()
	{
		float n_Progress = Heroes.GetFirst().moveBehavior.GetProgress();
		if (e_Direction == OverlandDirection.Left)
		{
			if (e_Mode == OverlandState.Starting)
			{
				v_MarkerHeroes.SetLocalPosition(Globals.Lerp(v_HeroesMarkerStart, v_Path.Points.GetFirst(), n_Progress));
			}
			else
			{
				v_MarkerHeroes.SetLocalPosition(Globals.Lerp(v_Path.Points.Last(), (Vector2)v_MarkerDungeon.GetLocalPosition(), n_Progress));
			}
		}
		else if (e_Mode == OverlandState.Starting)
		{
			v_MarkerHeroes.SetLocalPosition(Globals.Lerp((Vector2)v_MarkerDungeon.GetLocalPosition(), v_Path.Points.GetFirst(), n_Progress));
		}
		else
		{
			v_MarkerHeroes.SetLocalPosition(Globals.Lerp(v_Path.Points.Last(), v_HeroesMarkerStart, n_Progress));
		}
		v_MarkerHeroes.Translate(v_MarkerOffset);
	}

	/// <summary>
	/// Maps Area 1..3 to event indexes 0..2 and returns null for NoProgress and FourthEvent.
	/// </summary>
	private OverlandEvent GetOverlandEvent()
	{
		switch (GameSession.CurrentSave.Area)
		{
			case EventProgress.FirstEvent:
				return v_Events[0];
			case EventProgress.SecondEvent:
				return v_Events[1];
			case EventProgress.ThirdEvent:
				return v_Events[2];
			default:
				return null;
		}
	}

	/// <summary>
	/// CanEnterWithParty decides the popup's text, whether content object 1 is shown and whether
	/// slot 2 is raised.
	/// </summary>
	private void l_Popup_Inventory()
	{
		string t_Reason = string.Empty;
		if (GameSession.CanEnterWithParty(ref t_Reason))
		{
			v_Popup_Inventory.Content.GetTextMesh(0).SetText(ScreenBase.LocalizeKey(TextKey.Overland_PopupInventory_Possible));
			v_Popup_Inventory.Content.GetObject(1).Activate();
			v_Popup_Inventory.SetSlotRaised(2, false);
		}
		else
		{
			v_Popup_Inventory.Content.GetTextMesh(0).SetText(ScreenBase.LocalizeKey(TextKey.Overland_PopupInventory_Impossible));
			v_Popup_Inventory.Content.GetObject(1).Deactivate();
			v_Popup_Inventory.SetSlotRaised(2, true);
		}
		v_Popup_Inventory.Open();
	}

	/// <summary>
	/// Resumes walking: backgrounds scroll, the event interface hides, heroes loop their walk
	/// animation and decoys get wind matching the scroll speed. The marker update runs immediately,
	/// so an event already at the stop X halts the walk again.
	/// </summary>
	private void l_Walk()
	{
		e_Mode = OverlandState.Walking;

		foreach (CloudLayer w_CloudLayer in v_ScrollingBackgrounds)
		{
			w_CloudLayer.Resume();
		}

		v_InterfaceEvent.Deactivate();

		foreach (CharacterHero w_CharacterHero in Heroes)
		{
			w_CharacterHero.animationBehavior.PlayAnimation(BehaviorAnimation.eAnimations.LoopWalking, 1, -1f);
		}

		UpdateHeroesMarker(false);

		foreach (Decoy w_Decoy in v_Decoys)
		{
			w_Decoy.SetWindSpeed(n_WalkSpeed * n_ScrollingDirection);
		}
	}

	/// <summary>
	/// Pauses scrolling and walks each hero to the side opposite its entry point (200 for Left,
	/// -200 for Right). UpdateScreen then leaves once the first hero stops.
	/// </summary>
	private void l_Arrive()
	{
		e_Mode = OverlandState.Arriving;

		foreach (CloudLayer w_CloudLayer in v_ScrollingBackgrounds)
		{
			w_CloudLayer.Pause();
		}

		float n_TargetX = 0f;
		switch (e_Direction)
		{
			case OverlandDirection.Left:
				n_TargetX = n_RightX;
				break;
			case OverlandDirection.Right:
				n_TargetX = n_LeftX;
				break;
		}

		for (int i = 0; i < Heroes.Length; i++)
		{
			Heroes[i].moveBehavior.MoveTo(n_TargetX + n_HeroOffsets[i], n_WalkDuration);
		}

		foreach (Decoy w_Decoy in v_Decoys)
		{
			w_Decoy.SetWindSpeed(0f);
		}
	}

	/// <summary>
	/// Halts everything and opens the current event's dialogue. i_Choice is -1 for a new dialogue
	/// or a saved option when resuming.
	/// </summary>
	private void l_Event(int i_Choice = -1)
	{
		e_Mode = OverlandState.Stopped;

		foreach (CloudLayer w_CloudLayer in v_ScrollingBackgrounds)
		{
			w_CloudLayer.Pause();
		}

		v_InterfaceEvent.Activate();

		foreach (CharacterHero w_CharacterHero in Heroes)
		{
			w_CharacterHero.animationBehavior.PlayAnimation(BehaviorAnimation.eAnimations.LoopStanding, 1, -1f);
		}

		v_Talkbox.StartDialogue(GetOverlandEvent().GetEventData(), i_Choice);

		foreach (Decoy w_Decoy in v_Decoys)
		{
			w_Decoy.SetWindSpeed(0f);
		}
	}

	private void HandleEvent1Text()
	{
	}

	/// <summary>
	/// Stores the chosen option on the event and saves, so SyncTownState can write it.
	/// </summary>
	private void HandleTalkboxCompleted(int i_Choice)
	{
		GetOverlandEvent().SetChoiceIndex(i_Choice);
		SaveManager.SaveCollection();
	}

	/// <summary>
	/// Reads the achievement data and the chosen step before advancing Area, because after the
	/// increment GetOverlandEvent returns the next event or null.
	/// </summary>
	private void HandleEvent2Text()
	{
		AchievementManager.ProcessOverlandEvent(GetOverlandEvent());
		EventStep v_Step = GetOverlandEvent().GetCurrentChoice();
		CampaignSave v_Save = GameSession.CurrentSave;
		v_Save.Area = v_Save.Area + 1;

		// A Ranged step opens loot and sets Looting; a Summon step stores its monsters and loads
		// the battle scene. Other kinds take neither branch.
		switch (v_Step.Kind)
		{
			case EventCatalog.StepKind.Ranged:
				e_Mode = OverlandState.Looting;
				v_Lootscreen.SetHeroes(null);
				bool b_HasLoot = v_Lootscreen.TryLootEnemy(v_Step);
				SaveManager.SaveScores();
				if (b_HasLoot)
				{
					v_Lootscreen.Show(false);
				}
				break;
			case EventCatalog.StepKind.Summon:
				ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.EngageBattle);
				PendingBattle = v_Step.Monsters;
				ChangeScene(eScenes.eSceneBattle, false, Fading.eFadingColors.RedOverlandBattle, 1f);
				break;
		}
	}

	/// <summary>
	/// Saves the overland position first. Left trips then generate treasure, and Right trips return
	/// to town.
	/// </summary>
	private void l_LeaveOverland()
	{
		GameSession.SaveOverlandPosition();
		switch (e_Direction)
		{
			case OverlandDirection.Left:
				GameSession.GenerateTreasure(false);
				break;
			case OverlandDirection.Right:
				GameSession.ReturnToTown();
				break;
		}
	}

	protected override void OnBeforeExit()
	{
		SaveManager.SaveStats();
	}

	public void EventButtonPopupInventoryBreak()
	{
		ChangeScene(eScenes.eSceneInventory, false, Fading.eFadingColors.Black, 0f);
	}

	public void EventButtonPopupInventoryContinue()
	{
		v_Popup_Inventory.Close(false);
		l_Walk();
	}

	/// <summary>
	/// Back goes to the first case that applies: skip loot, take the inventory break, or pause only
	/// if closing all popups reports success.
	/// </summary>
	public override void EventSystemButtonBack()
	{
		if (v_Lootscreen.IsActive())
		{
			v_Lootscreen.EventSkipLoot();
		}
		else if (v_Popup_Inventory.IsVisible())
		{
			EventButtonPopupInventoryBreak();
		}
		else if (Popup.TryCloseAll())
		{
			EventButtonPause();
		}
	}

	private enum OverlandState
	{
		Starting = 0,
		Walking = 1,
		Stopped = 2,
		Looting = 3,
		Arriving = 4,
	}

	public enum OverlandDirection
	{
		Left = 0,
		Right = 1,
	}

	/// <summary>
	/// Stored in the save's Area. Each value names the event the party is at, and FourthEvent means
	/// all three are done. HandleEvent2Text raises it by one per event.
	/// </summary>
	public enum EventProgress
	{
		NoProgress = 0,
		FirstEvent = 1,
		SecondEvent = 2,
		ThirdEvent = 3,
		FourthEvent = 4,
	}
}
