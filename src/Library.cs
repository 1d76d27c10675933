/*
 * Runs the library screen as a small state machine. BuildScreen walks the heroes in from the left
 * and spawns the librarian. UpdateScreen waits until every hero has stopped, then
 * EventButtonShopLeave puts them in Idle with the talk, buy and leave interface. Talking hands off
 * to the Talkbox, and buying opens the Shop on the save's bonus items. Leaving walks the heroes
 * back and switches to the town scene once they stop. Closing the shop, ending the talk and
 * returning from another scene all rejoin Idle through EventButtonShopLeave.
 */
using System.Collections.Generic;
using UnityEngine;

public class Library : ScreenBase {
	private enum LibraryState {
		Entering,
		Idle,
		Talking,
		Shopping,
		Leaving
	} // LibraryState



	public GameObject	v_Container_InterfaceDecision;
	public GameObject	v_Container_InterfaceTalking;
	public Talkbox		v_Talkbox;
	public GameObject	v_ContainerNPCs;
	public Shop			v_Shop;
	public tk2dButton	v_Button_Pause;
	public tk2dButton	v_Button_Talk;
	/// <summary>
	/// Read by UpdateScreen and CheckSpeech. BuildScreen sets it to Entering, and
	/// EventButtonShopLeave returns it to Idle.
	/// </summary>
	private LibraryState    v_State;



	private static readonly float	DelaySpeechBubble = 2.0f;
	private static readonly float	HeroY = 86.0f;
	/// <summary>
	/// Each hero's X offset is added to both the resting and the walking X. For example, hero 0
	/// walks from -65+32=-33 to 110+32=142, and hero 2 walks from -97 to 78. Loops over Heroes
	/// index this array, so the party must not outnumber these three entries.
	/// </summary>
	private static readonly float[]	HeroOffsetsX = new float[] { 32.0f, 0.0f, -32.0f };
	private static readonly float	HeroRestingX = -65.0f;
	private static readonly float	HeroWalkingX = 110.0f;
	private static readonly float	LibraryPositionX = 220.0f;



	private	List<NPC>		            v_ListNpcs;
	private SpeechBubble                v_SpeechBubble;

	public Library() : base() {} // Library



	public override void SyncTownState(EncryptedFileWriter theWriter) {
		Town.PendingBuilding = Town.BuildingType.Library;
	} // SyncTownState



	protected override void BuildScreen() {
		v_SpeechBubble = null;

		v_State = LibraryState.Entering;

		// LibraryNotTalking returns the screen to Idle through EventButtonShopLeave. The first
		// callback, LibraryTalkingDone, has an empty body.
		v_Talkbox.SetCallbacks(LibraryTalkingDone, LibraryNotTalking, null);

		ScreenBase.AudioControlInstance.PlayMusic(AudioControl.eMusicTracks.Screen_Library);

		CreateHeroes();

		// The shop is initialized only while the save has no BonusItems yet.
		if (GameSession.CurrentSave.BonusItems == null) {
			ItemFactory.InitializeShop();
		} // if

		RefreshItems(false);

		Extensions.GeneralExtensions.Deactivate(v_Shop);

		Extensions.GeneralExtensions.Deactivate(v_Button_Pause);

		Extensions.GeneralExtensions.Deactivate(v_Container_InterfaceDecision);

		Extensions.GeneralExtensions.Deactivate(v_Container_InterfaceTalking);

		// This must run before the first UpdateScreen, because CheckSpeech reads the first NPC's
		// speech bubble every frame.
		CreateLibrarian();
	} // BuildScreen



	private void CreateHeroes() {
		HookHeroEvents();

		for (int loopHero = 0; loopHero < HeroOffsetsX.Length; ++loopHero) {
			CharacterHero thisHero = Heroes[loopHero];

			Extensions.GeneralExtensions.SetLocalPosition(thisHero, HeroRestingX + HeroOffsetsX[loopHero], HeroY, 270.0f);

			thisHero.SetBreakStunnedItemVisible(false);
			thisHero.SetPassiveItemsVisible(false);

			thisHero.AttachAnimationBehavior();
			thisHero.AttachMoveBehavior();

			// Each hero walks to its walking X. The Entering case in UpdateScreen waits until none
			// of them is still moving.
			thisHero.moveBehavior.MoveAtSpeed(HeroWalkingX + HeroOffsetsX[loopHero], Temple.HeroWalkLimit);
			thisHero.animationBehavior.PlayAnimation(BehaviorAnimation.eAnimations.LoopWalking, 1, -1.0f);
			thisHero.animationBehavior.SetFacing(eDirections.Right);
		} // for
	} // CreateHeroes



	private void CreateLibrarian() {
		v_ListNpcs = new List<NPC>();

		NPC newLibrarian = PrefabManager.SpawnAndAttach(v_PrefabManager.v_Prefab_NPC).GetComponent<NPC>();
		Extensions.GeneralExtensions.SetParent(newLibrarian, v_ContainerNPCs.transform);

		Extensions.GeneralExtensions.SetLocalPosition(newLibrarian, LibraryPositionX, 0.0f, -4.0f);
		newLibrarian.Initialize(GameSession.FindNpcByName(NpcRegistry.LibraryPlace), false, 0.0f, 0.0f);

		newLibrarian.FaceDirection(eDirections.Left);

		v_ListNpcs.Add(newLibrarian);
	} // CreateLibrarian



	private void SetHeroDirection(eDirections theDirection) {
		for (int i = 0; i < Heroes.Length; ++i) {
			Heroes[i].animationBehavior.SetFacing(theDirection);
		} // for
	} // SetHeroDirection



	private void SetHeroAnimation(BehaviorAnimation.eAnimations theAnimation) {
		for (int i = 0; i < Heroes.Length; ++i) {
			Heroes[i].animationBehavior.PlayAnimation(theAnimation, 1, -1.0f);
		} // for
	} // SetHeroAnimation



	protected override void UpdateScreen() {

		if (Globals.pPause) {
			return;
		}



		// A value other than COUNT means another scene was just loaded. Resetting it to COUNT
		// makes this block run once: it places the heroes at rest in Idle and then reopens the
		// shop.
		if (ScreenBase.LastLoadedScene != eScenes.COUNT) {
			ScreenBase.LastLoadedScene = eScenes.COUNT;

			EventButtonShopLeave();
			EventButtonDecisionBuy();
		}



		CheckSpeech();



		switch (v_State) {
			case LibraryState.Entering: {

				bool allHeroesAtDestination = true;

				// A single hero still moving keeps the state unchanged for this frame.
				for (int l_HeroIndex = 0; l_HeroIndex < Heroes.Length; l_HeroIndex++) {
					if (Heroes[l_HeroIndex].moveBehavior.IsMoving()) {
						allHeroesAtDestination = false;
						break;
					} // if
				} // for

				if (allHeroesAtDestination) {
					EventButtonShopLeave();
				} // if

				break;
			} // case LibraryState.Entering



			case LibraryState.Leaving: {

				bool allHeroesAtDestination = true;

				for (int l_HeroIndex = 0; l_HeroIndex < Heroes.Length; l_HeroIndex++) {
					if (Heroes[l_HeroIndex].moveBehavior.IsMoving()) {
						allHeroesAtDestination = false;
						break;
					} // if
				} // for

				if (allHeroesAtDestination) {
					// The scene switches to town only after every hero has finished walking back.
					ChangeScene(eScenes.eSceneTown, false, Fading.eFadingColors.Black, 0.0f);
				} // if

				break;
			} // case LibraryState.Leaving

			case LibraryState.Idle: {
				break;
			} // case LibraryState.Idle

			case LibraryState.Shopping: {
				break;
			} // case LibraryState.Shopping
		} // switch

	} // UpdateScreen



	private void EventButtonShopLeave() {
		for (int heroIndex = 0; heroIndex < Heroes.Length; ++heroIndex) {
			CharacterHero thisHero = Heroes[heroIndex];

			thisHero.moveBehavior.Stop();

			thisHero.animationBehavior.PlayAnimation(BehaviorAnimation.eAnimations.LoopStanding, 1, -1.0f);
			thisHero.animationBehavior.SetFacing(eDirections.Right);

			// Setting X directly puts the hero exactly on target, even when this is called
			// mid-walk from the scene-reload path.
			Extensions.GeneralExtensions.SetLocalX(thisHero, HeroWalkingX + HeroOffsetsX[heroIndex]);
		} // for

		v_State = LibraryState.Idle;
		Extensions.GeneralExtensions.Activate	(v_Container_InterfaceDecision);
		Extensions.GeneralExtensions.Activate	(v_Button_Pause);
		Extensions.GeneralExtensions.Deactivate	(v_Container_InterfaceTalking);
	} // EventButtonShopLeave



	private void EventButtonShopBack() {
		for (int heroIndex = 0; heroIndex < Heroes.Length; ++heroIndex) {
			CharacterHero thisHero = Heroes[heroIndex];

			thisHero.animationBehavior.PlayAnimation(BehaviorAnimation.eAnimations.LoopWalking, 1, -1.0f);
			thisHero.animationBehavior.SetFacing(eDirections.Left);

			thisHero.moveBehavior.MoveAtSpeed(HeroRestingX + HeroOffsetsX[heroIndex], Temple.HeroWalkLimit);
		} // for

		// Leaving makes UpdateScreen change scene once the walk back ends. The interface and pause
		// button stay hidden meanwhile.
		v_State = LibraryState.Leaving;
		Extensions.GeneralExtensions.Deactivate	(v_Container_InterfaceDecision);
		Extensions.GeneralExtensions.Deactivate	(v_Container_InterfaceTalking);
		Extensions.GeneralExtensions.Deactivate	(v_Button_Pause);
	} // EventButtonShopBack



	private void DialogueLibrarian() {
		// The idle speech bubble is hidden before the Talkbox takes over the librarian's speech.
		if (v_SpeechBubble != null) {
			v_SpeechBubble.StartHiding();
		} // if

		v_State = LibraryState.Talking;
		Extensions.GeneralExtensions.Deactivate	(v_Container_InterfaceDecision);
		Extensions.GeneralExtensions.Activate	(v_Container_InterfaceTalking);

		v_Talkbox.StartNpcTalk(Extensions.GeneralExtensions.GetFirst<NPC>(v_ListNpcs), Talkbox.SpeakerKind.Npc, false);
	} // DialogueLibrarian



	private void LibraryTalkingDone() {
	} // LibraryTalkingDone



	private void LibraryNotTalking() {
		EventButtonShopLeave();
	} // LibraryNotTalking



	/// <summary>
	/// Runs every frame. In Entering and Idle it re-shows the librarian's bubble with a 2-second
	/// delay whenever the bubble is not visible.
	/// </summary>
	private void CheckSpeech() {

		v_SpeechBubble = Extensions.GeneralExtensions.GetFirst<NPC>(v_ListNpcs).v_SpeechBubble;

		if (v_State == LibraryState.Entering || v_State == LibraryState.Idle) {
			if (v_SpeechBubble.IsVisible() == false) {
				v_SpeechBubble.ShowNpcText(Extensions.GeneralExtensions.GetFirst<NPC>(v_ListNpcs), DelaySpeechBubble);
			} // if
		} else if (v_State != LibraryState.Leaving) {
			v_SpeechBubble.StartHiding();
		} //else if

	} // CheckSpeech



	protected override void OnBeforeExit() {
		SaveManager.SaveStats();
	} // OnBeforeExit



	public override tk2dButton GetDefaultButton() {
		return v_Button_Talk;
	} // GetDefaultButton



	public void EventButtonDecisionTalk() {
		DialogueLibrarian();
	} // EventButtonDecisionTalk



	public void EventButtonDecisionLeave() {
		ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.SwitchToggle);
		EventButtonShopBack();
		SaveManager.SaveScores();
	} // EventButtonDecisionLeave



	public void EventButtonDecisionBuy() {
		ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.SwitchToggle);

		v_State = LibraryState.Shopping;

		v_SpeechBubble = Extensions.GeneralExtensions.GetFirst<NPC>(v_ListNpcs).v_SpeechBubble;
		if (v_SpeechBubble.IsVisible()) {
			v_SpeechBubble.StartHiding();
		} // if

		for (int loopHero = 0; loopHero < Heroes.Length; ++loopHero) {
			Heroes[loopHero].animationBehavior.Stop();
		} // for

		// The save's list is passed by ref, so Shop.Open may also replace the list stored in the
		// save.
		v_Shop.Open(ref GameSession.CurrentSave.BonusItems, ScreenBase.LocalizeKey(TextKey.Shop_Library), "NPC_LibraryLibrarian_Idle_1");

		Extensions.GeneralExtensions.Deactivate(v_Container_InterfaceDecision);

		Extensions.GeneralExtensions.Deactivate(v_Container_InterfaceTalking);
	} // EventButtonDecisionBuy



	protected override void EventSelectItem(Item item) {
		// Item selections reach the shop only while the Shopping state is active.
		if (v_State == LibraryState.Shopping) {
			v_Shop.EventSelectItem(item);
		} // if
	} // EventSelectItem



	public override void EventShopClosed() {
		EventButtonShopLeave();
	} // EventShopClosed



	public override void EventSystemButtonBack() {

		// In Shopping, back is forwarded to the shop. Otherwise the pause menu opens only when
		// Popup.TryCloseAll returns true.
		if (v_State == LibraryState.Shopping) {
			v_Shop.EventButtonShopBack();

		} else if (Popup.TryCloseAll()) {
			EventButtonPause();
		} // else if

	} // EventSystemButtonBack

} // Library
