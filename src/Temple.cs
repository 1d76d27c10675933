/*
 * Runs the temple screen as a per-frame state machine. The heroes walk in from the left, and once
 * every hero has stopped, a decision menu offers four choices: talk to the one NPC, buy potions,
 * revive dead heroes, or leave. Each menu action checks gold again before spending it and then
 * writes the save. A revive plays a timed ray-and-reaper sequence, driven by stepTimer and
 * swingTimer inside UpdateScreen, and then returns to the decision menu. Leaving walks the heroes
 * back out and changes scene once they stop.
 */
using System.Collections.Generic;
using UnityEngine;
using Extensions;

public class Temple : ScreenBase

{
	//---PUBLIC-------------------------|

	public GameObject v_Container_InterfaceDecision;

	/// <summary>
	/// HideInterfaces switches off all four interface containers, and each Show method then turns
	/// on only the one it needs.
	/// </summary>
	public GameObject v_Container_InterfaceTalking;
	public GameObject v_Container_InterfaceRevive;
	public GameObject v_Container_InterfacePotionShop;
	public Talkbox v_Talkbox;
	public GameObject v_ContainerNPCs;

	public tk2dButton v_ButtonPause;
	public tk2dButton v_ButtonGoToRevive;
	/// <summary>
	/// The revive buttons, hero displays and cost labels are indexed by slot among the dead heroes,
	/// not by hero index. Slot 0 is the first dead hero in Heroes order.
	/// </summary>
	public tk2dButton[] v_ButtonsRevive;

	public HeroDisplay[] v_HeroDisplays;
	public tk2dTextMesh[] v_ReviveCosts;

	public tk2dTextMesh v_Textmesh_Gold;

	public tk2dTextMesh v_PotionShop_Gold;

	public tk2dTextMesh v_PotionShop_NameSmall;
	public tk2dTextMesh v_PotionShop_NameBig;
	public tk2dTextMesh v_PotionShop_CountSmall;
	public tk2dTextMesh v_PotionShop_CountBig;
	public tk2dTextMesh v_PotionShop_CostSmall;
	public tk2dTextMesh v_PotionShop_CostBig;
	public tk2dButton v_PotionShop_ButtonSmall;
	public tk2dButton v_PotionShop_ButtonBig;

	public GameObject v_Container_ReviveEffect;
	public tk2dSprite v_ReviveEffect_Ray;
	public Animation2D v_ReviveEffect_Reaper;

	//---PRIVATE------------------------|

	private enum ScreenState
	{
		/// <summary>
		/// Decision means the heroes are still walking in. Idle means the decision menu is up and
		/// waiting for a button.
		/// </summary>
		Decision							,
		Idle								,
		Talking								,
		PotionShop							,
		Revive								,
		Reviving							,
		Leaving,
	}
	
	private ScreenState										screenState;
	private List<NPC>										npcs;

	private SpeechBubble									speechBubble;

	/// <summary>
	/// Both timers are reused for every revive. Each step restarts stepTimer with its own duration.
	/// </summary>
	private PixelEffect										reviveEffect;
	private Timer											stepTimer;
	private Timer											swingTimer;

	private ReviveStep										reviveStep;
	/// <summary>
	/// The steps always run in declaration order: Ray, Reaper, Hold, Fade.
	/// </summary>
	private enum ReviveStep
	{
		Ray,
		Reaper,
		Hold,
		Fade
	}

	/// <summary>
	/// Passed to PlayEffectBetween so a particle effect runs beside the reaper's descent during the
	/// Reaper step.
	/// </summary>
	private EffectProfile									reviveEffectProfile = new EffectProfile
															(
																EffectTypes.eEffectTypesImpact.MagicMissileExplosion,
																EffectTypes.eEffectSounds.Heal,
																EffectTypes.eEffectTypesProjectile.Soul,
																EffectTypes.eEffectSounds.HeroRevival,
																-1.0f
															);



	private       static readonly float					SpeechBubbleDuration			= 2.0f							; 
	/// <summary>
	/// HeroOffsets is added to both the start X and the target X, so the three heroes keep their
	/// 32-unit spacing. For example, hero 0 walks from -33 to 127 and hero 2 from -97 to 63.
	/// </summary>
	private       static readonly float					HeroStartY		= 86.0f							; 
	private       static readonly float[]				HeroOffsets		= { 32.0f, 0.0f, -32.0f }		; 


	/// <summary>
	/// Used as the speed argument to MoveAtSpeed, both when entering and when leaving.
	/// </summary>
	public        static readonly float					HeroWalkLimit		= 90.0f						; 
	private       static readonly float					HeroStartX		= -65.0f						; 
	private       static readonly float					HeroTargetX	= 95.0f							; 

	private       static readonly float					NpcPositionX		= 200.0f						; 

	/// <summary>
	/// The swing timer's duration is ReaperDuration / (ReaperSwings - 0.5), which is 6 / 7.5 = 0.8
	/// seconds. A whole revive lasts 1.5 + 6 + 1 + 1.5 = 10 seconds.
	/// </summary>
	private       static readonly float					RayFadeDuration				= 1.5f							,
															ReaperDuration		= 6.0f							, 
															ReaperFadeDuration					= 1.0f							,
															ReaperSwings						= 8.0f							; 
	private       static readonly float					ReaperSwingWidth			= 10.0f							; 

	//---PUBLIC-------------------------|


	public override void SyncTownState
	(
		EncryptedFileWriter writer
	)
	{
		// The writer goes unused. Only Temple is recorded as the pending building.
		Town.PendingBuilding = Town.BuildingType.Temple;
	}

	protected override void BuildScreen()
	{
		speechBubble	= null;

		screenState		= ScreenState.Decision;

		// OnTalkFinished is what brings the screen back to the decision menu after a conversation.
		v_Talkbox.SetCallbacks
		(
			new Talkbox.CompletionHandler(OnTalkStarted),
			new Talkbox.CompletionHandler(OnTalkFinished),
			null
		);


		ScreenBase.AudioControlInstance.PlayMusic
		(
			AudioControl.eMusicTracks.Screen_Temple
		);

		// SetupNpc has to run before the first UpdateScreen, because UpdateSpeechBubble reads the
		// first NPC every frame.
		SetupHeroes()			;
		HideInterfaces()						;
		SetupNpc()					;

		// Spawned once and kept hidden. StartReviveEffect later reparents it into the revive
		// container.
		reviveEffect			= PrefabManager.SpawnAndAttach
		(
			v_PrefabManager.v_Prefab_Effect
		).GetComponent<PixelEffect>()											;
		reviveEffect.Deactivate();
	
		// Both timers are created with a placeholder 1-second duration. Play replaces it with the
		// real duration for each step.
		stepTimer		= new Timer(Timer.eTimerModes.Once				,	1.0f	, false)	;
		swingTimer	= new Timer(Timer.eTimerModes.Triangle			,	1.0f	, false)	;
	}

	private void SetupHeroes()
	{
		HookHeroEvents()	;

		// The loop runs a fixed three times, so Heroes needs at least three entries.
		for(int a = 0; a < 3; a++)
		{
			CharacterHero hero
				=
				Heroes[a];

			hero.SetLocalPosition
			(
				HeroStartX + HeroOffsets[a],
				HeroStartY,
				80.0f
			);
			hero.SetBreakStunnedItemVisible(false);
			hero.SetPassiveItemsVisible(false);
			hero.AttachAnimationBehavior();
			hero.AttachMoveBehavior();

			// The hero walks until IsMoving turns false, which the Decision state polls to decide
			// when to show the menu.
			hero.moveBehavior.MoveAtSpeed
			(
				HeroTargetX + HeroOffsets[a],
				HeroWalkLimit
			);
			
			hero.animationBehavior.PlayAnimation(BehaviorAnimation.eAnimations.LoopWalking, 1, -1.0f);
			hero.animationBehavior.SetFacing(eDirections.Right);
		}
	}

	/// <summary>
	/// Only one NPC is spawned. Every later lookup takes the first entry of npcs.
	/// </summary>
	private void SetupNpc()
	{
		npcs						= new List<NPC>();

		NPC npc			=
			PrefabManager.SpawnAndAttach
			(
				v_PrefabManager.v_Prefab_NPC
			).GetComponent<NPC>();
		npc.SetParent(v_ContainerNPCs);
		npc.SetLocalPosition(NpcPositionX, 0.0f, -4.0f);
		npc.Initialize(GameSession.FindNpcByName(NpcRegistry.TemplePlace), false, 0.0f, 0.0f);
		npc.FaceDirection(eDirections.Left);
		npcs.Add(npc);
	}



	private void SetHeroesFacing(eDirections direction)
	{
		for(int a = 0; a < Heroes.Length; a++)
		{
			Heroes[a].animationBehavior.SetFacing(direction);
		}
	}
	private void PlayHeroesAnimation(BehaviorAnimation.eAnimations animation)
	{
		for(int a = 0; a < Heroes.Length; a++)
		{
			Heroes[a].animationBehavior.PlayAnimation(animation, 1, -1.0f);
		}
	}

	/// <summary>
	/// The pause button is hidden here too, so each caller re-activates it when its menu needs it.
	/// </summary>
	private void HideInterfaces()
	{
		v_Container_InterfaceDecision	.Deactivate();
		v_Container_InterfaceTalking	.Deactivate();
		v_Container_InterfaceRevive		.Deactivate();
		v_Container_InterfacePotionShop	.Deactivate();
		v_Container_ReviveEffect		.Deactivate();

		v_ButtonPause					.Deactivate();
	}

	protected override void UpdateScreen
	()
	{

		// Nothing advances while the global pause flag is set, including the speech bubble.
		if(Globals.pPause)
		{
			return;
		}

		UpdateSpeechBubble();

		switch(screenState)
		{
			
			// The menu appears only once all heroes have stopped. ShowDecisionMenu then switches
			// to Idle, so this branch fires a single time.
			case ScreenState.Decision:
				
				bool arrived = true;
				for(uint a = 0; a < Heroes.Length; a++)
				{
					if(Heroes[a].moveBehavior.IsMoving())
					{
						arrived = false;
						break;
					}
				}

				if(arrived)
				{
					ShowDecisionMenu();
				}
				break;

			// The town scene is requested only after every hero has reached its start position.
			case ScreenState.Leaving:

				bool left = true;
				for(uint a = 0; a < Heroes.Length; a++)
				{
					if(Heroes[a].moveBehavior.IsMoving())
					{
						left = false;
						break;
					}
				}

				if(left)
				{
					ChangeScene(eScenes.eSceneTown, false, Fading.eFadingColors.Black, 0.0f);
				}
				break;

			case ScreenState.Idle		: break;
			
			case ScreenState.Reviving:
				
				switch(reviveStep)
				{
					
					case ReviveStep.Ray:
						
						// The ray fades in from 0 to 1 over RayFadeDuration.
						v_ReviveEffect_Ray			.SetAlpha
						(
							stepTimer.GetProgress()
						);

						if(stepTimer.IsComplete())
						{
							// The reaper steps start together: the descent timer, the swing timer
							// and a particle effect. The particles travel the same 170-to-16 span
							// over the same ReaperDuration.
							stepTimer.Play(ReaperDuration, 0.0f);
							swingTimer.Play(ReaperDuration / (ReaperSwings - 0.5f), 0.0f);
							reviveEffect.PlayEffectBetween
							(
								new Vector2(0.0f, 170.0f),
								new Vector2(0.0f, 16.0f				),
								reviveEffectProfile,
								ReaperDuration
							);


							reviveStep = ReviveStep.Reaper;
						}
						break;
					
					case ReviveStep.Reaper:

						// The horizontal sway is the swing timer's signed value scaled by
						// ReaperSwingWidth. The sprite flips while the timer runs backward.
						v_ReviveEffect_Reaper	.SetLocalX
						(
							swingTimer.GetSignedValue() * ReaperSwingWidth
						);
						v_ReviveEffect_Reaper	.FlipX(!swingTimer.IsForward())	;
						// The height eases from 170 down to 16 as the descent timer progresses.
						v_ReviveEffect_Reaper	.SetLocalY
						(
							Globals			.LerpEased
							(
								170.0f,
								16.0f				,
								stepTimer.GetProgress()
							)
						);

						if(stepTimer.IsComplete())
						{
							stepTimer.Play(ReaperFadeDuration, 0.0f);
							swingTimer.Stop();

							reviveStep = ReviveStep.Hold;

							// Hero materials are restored at the moment the reaper reaches the
							// bottom.
							RestoreHeroMaterials();
						}

						break;
					
					case ReviveStep.Hold:

						// During Hold the reaper fades out over ReaperFadeDuration while the ray
						// stays fully visible.
						v_ReviveEffect_Reaper.SetAlpha(1.0f - stepTimer.GetProgress());

						if(stepTimer.IsComplete())
						{
							stepTimer.Play(RayFadeDuration, 0.0f);
							reviveStep = ReviveStep.Fade;
						}

						break;
					
					case ReviveStep.Fade:

						v_ReviveEffect_Ray.SetAlpha(1.0f - stepTimer.GetProgress());

						if(stepTimer.IsComplete())
						{
							// ShowDecisionMenu's HideInterfaces also deactivates the revive effect
							// container, and switching to Idle ends this sequence.
							ShowDecisionMenu();
						}

						break;
				}

				break;
		}
	}

	/// <summary>
	/// The effect container is placed at the revived hero's x. The reaper is reset to opaque,
	/// centred and at the top, and the ray is made fully transparent, so each revive starts from
	/// the same look.
	/// </summary>
	private void StartReviveEffect(float positionX)
	{
		reviveStep = ReviveStep.Ray;
		stepTimer.Play(RayFadeDuration, 0.0f);

		v_Container_ReviveEffect	.Activate();
		v_Container_ReviveEffect	.SetLocalX(positionX);

		v_ReviveEffect_Reaper		.SetAlpha(1.0f);
		v_ReviveEffect_Reaper		.SetLocalX(0.0f);
		v_ReviveEffect_Reaper		.SetLocalY(170.0f);

		v_ReviveEffect_Ray			.SetAlpha(0.0f);

		// Parenting the particle effect to the container makes it follow the container's x
		// position.
		reviveEffect		.SetParent(v_Container_ReviveEffect);
		reviveEffect		.SetLocalZ(-1.0f);

	}

	/// <summary>
	/// Every return to the menu, whether after arrival, a revive, a conversation or a cancel,
	/// passes through here. The heroes stand facing right, and the revive button is refreshed.
	/// </summary>
	private void ShowDecisionMenu()
	{

		for(int a = 0; a < Heroes.Length; a++)
		{
			Heroes[a].animationBehavior.PlayAnimation(BehaviorAnimation.eAnimations.LoopStanding, 1, -1.0f);
			Heroes[a].animationBehavior.SetFacing(eDirections.Right);
		}

		screenState				= ScreenState.Idle;
		
		HideInterfaces()				;
		v_Container_InterfaceDecision	.Activate()			;

		v_ButtonPause					.Activate()					;
		UpdateReviveButton()				;
	}

	private void ShowReviveMenu()
	{

		// All displays are cleared first, so slots left over from an earlier visit do not remain.
		for(int a = 0; a < v_HeroDisplays.Length; a++)
		{
			v_HeroDisplays[a].Clear();
			v_HeroDisplays[a].Deactivate();
		}

		// b counts dead heroes. For example, if hero 0 is alive and heroes 1 and 2 are dead, slots
		// 0 and 1 show heroes 1 and 2.
		int b = -1;
		for(int a = 0; a < Heroes.Length; a++)
		{
			if(!Heroes[a].IsAlive())
			{
				b++;
				v_HeroDisplays[b].ShowHero(Heroes[a]);
			
				// The revive cost is GetScaledSecondary for that hero. The price label turns red
				// and the button is disabled when gold falls short.
				int health = GameBalance.GetScaledSecondary(Heroes[a]);
				v_ReviveCosts[b].SetText(Globals.GetLocaleNumber(health));
				if(GameSession.CurrentSave.GetGold() >= health)
				{
					v_ReviveCosts[b].SetColor(Color.white);
					v_ButtonsRevive[b].SetButtonEnabled(true, true);
				}
				else
				{
					v_ReviveCosts[b].SetColor(Color.red);
					v_ButtonsRevive[b].SetButtonEnabled(false, true);
				}
			}
		}


		screenState = ScreenState.Revive;

		HideInterfaces();
		v_Container_InterfaceRevive.Activate();
		v_ButtonPause.Activate();

		v_Textmesh_Gold.SetText
		(
			Globals.GetLocaleNumber
			(
				GameSession.CurrentSave.GetGold()
			)
		);
	}


	/// <summary>
	/// The whole shop is rebuilt from the save on every call. BuyPotion relies on this to refresh
	/// gold, counts and affordability.
	/// </summary>
	private void ShowPotionShop()
	{
		screenState = ScreenState.PotionShop;

		HideInterfaces();
		v_Container_InterfacePotionShop.Activate();
		v_ButtonPause.Activate();

		v_PotionShop_Gold.SetText
		(
			Globals.GetLocaleNumber
			(
				GameSession.CurrentSave.GetGold()
			)
		);

		v_PotionShop_CountSmall.SetText(GameSession.CurrentSave.GetPotionCount(ItemPotion.PotionSize.Small).ToString() + " x");
		v_PotionShop_CountBig.SetText		 (GameSession.CurrentSave.GetPotionCount(ItemPotion.PotionSize.Big).ToString() + " x");

		v_PotionShop_NameSmall	.SetText(ScreenBase.LocalizeKey(TextKey.Potion_Name_Small));
		v_PotionShop_NameBig	.SetText(ScreenBase.LocalizeKey(TextKey.Potion_Name_Big));
		v_PotionShop_CostSmall	.SetText(Globals.GetLocaleNumber(GameBalance.GetPotionScaled(ItemPotion.PotionSize.Small)));
		v_PotionShop_CostBig	.SetText(Globals.GetLocaleNumber(GameBalance.GetPotionScaled(ItemPotion.PotionSize.Big)));

		if(GameSession.CurrentSave.GetGold() >= GameBalance.GetPotionScaled(ItemPotion.PotionSize.Small))
		{
			v_PotionShop_CostSmall.SetColor(Color.white);
			v_PotionShop_ButtonSmall.SetButtonEnabled(true, true);
		}
		else
		{
			v_PotionShop_CostSmall.SetColor(Color.red);
			v_PotionShop_ButtonSmall.SetButtonEnabled(false, true);
		}

		if(GameSession.CurrentSave.GetGold() >= GameBalance.GetPotionScaled(ItemPotion.PotionSize.Big))
		{
			v_PotionShop_CostBig.SetColor(Color.white);
			v_PotionShop_ButtonBig.SetButtonEnabled(true, true);
		}
		else
		{
			v_PotionShop_CostBig.SetColor(Color.red);
			v_PotionShop_ButtonBig.SetButtonEnabled(false, true);
		}
	}
	private void BuyPotion(ItemPotion.PotionSize size)
	{
		int a = GameBalance.GetPotionScaled(size);

		// Gold is checked again here even though unaffordable buttons are disabled. A failed check
		// spends nothing, but the shop still refreshes.
		if(GameSession.CurrentSave.GetGold() >= a)
		{
			GameSession.CurrentSave.SpendGold(a);
			GameSession.CurrentSave.AddPotions(size, 1);
			SaveManager.SaveScores();

			ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.Buy);
		}

		ShowPotionShop();
	}

	private void LeaveTemple()
	{
		for(int a = 0; a < Heroes.Length; a++)
		{
			CharacterHero hero
				=
				Heroes[a];

			hero.animationBehavior.PlayAnimation(BehaviorAnimation.eAnimations.LoopWalking, 1, -1.0f);
			hero.animationBehavior.SetFacing(eDirections.Left);

			// Each hero walks back to its own start X. The Leaving state waits for all of them to
			// stop.
			hero.moveBehavior.MoveAtSpeed
			(
				HeroStartX + HeroOffsets[a],
				HeroWalkLimit
			);
		}

		screenState = ScreenState.Leaving;
		HideInterfaces();

	}
	private void StartTalking()
	{
		if(speechBubble != null)
		{
			speechBubble.StartHiding();
		}

		// Only the decision container is swapped out here. The talkbox takes over until its finish
		// callback fires.
		screenState		= ScreenState.Talking;

		v_Container_InterfaceDecision	.Deactivate();
		v_Container_InterfaceTalking	.Activate()		;
		v_ButtonPause					.Activate()					;

		v_Talkbox						.StartNpcTalk(npcs.GetFirst<NPC>()	, Talkbox.SpeakerKind.Npc, false)			;
	}

	private void OnTalkStarted()
	{
	}
	private void OnTalkFinished()
	{
		ShowDecisionMenu();
	}

	private bool CloseTalkbox
	(
		bool force = false
	)
	{
		// The talkbox is closed only when no conversation is running, unless force is set. The
		// return value tells whether it was closed.
		if(screenState != ScreenState.Talking || force)
		{
			v_Talkbox.Close();

			return true;
		}
		
		return false;
	}

	private void UpdateSpeechBubble()
	{
		// The reference is re-read from the NPC every frame.
		speechBubble = npcs.GetFirst<NPC>().v_SpeechBubble;

		
		// In the menu states, a new bubble is shown whenever the last one is no longer visible.
		// While talking or reviving it is hidden, and while leaving it is left alone.
		if(screenState == ScreenState.Decision || screenState == ScreenState.Idle || screenState == ScreenState.PotionShop || screenState == ScreenState.Revive)
		{
			if(!speechBubble.IsVisible())
			{
				speechBubble.ShowNpcText
				(
					npcs.GetFirst<NPC>(),
					SpeechBubbleDuration
				);
			}

		}
		else if(screenState != ScreenState.Leaving)
		{
			speechBubble.StartHiding();
		}

		
	}

	private void UpdateReviveButton()
	{
		bool anyDead = false;

		// Only the first three heroes are checked, matching SetupHeroes.
		for(int a = 0; a < 3; a++)
		{
			if(!Heroes[a].IsAlive())
			{
				anyDead = true;
				break;
			}
		}
		v_ButtonGoToRevive.SetButtonEnabled(anyDead, true);
	}

	private void ReviveHero(int index)
	{
		CharacterHero hero = null;

		// Dead heroes are counted the same way as in ShowReviveMenu, so index picks the hero shown
		// in that slot. If no dead hero matches, nothing happens.
		int a = -1;
		for(int b = 0; b < Heroes.Length; b++)
		{
			if(!Heroes[b].IsAlive())
			{
				a++;

				if(a == index)
				{
					hero = Heroes[b];
					break;
				}
			}
		}

		if(hero != null)
		{
			int health = GameBalance.GetScaledSecondary(hero);

			// When gold is short, the revive menu simply stays open.
			if(GameSession.CurrentSave.GetGold() >= health)
			{
				GameSession.CurrentSave.SpendGold(health);
				GameSession.CurrentSave.Revives++;
				
				hero.ResetHealth2();

				SaveManager.SaveStats();
				AchievementManager.ProcessResource();

				screenState = ScreenState.Reviving;
				HideInterfaces();

				// The effect is placed at the hero's current x position.
				StartReviveEffect(hero.GetLocalPosition().x);
			}
		}
	}

	//---EVENTFUNCTIONS-----------------|

	protected override void OnBeforeExit()
	{
		// Stats are saved on every exit from this screen.
		SaveManager.SaveStats();
	}

	public void EventButtonDecisionTalk()
	{
		StartTalking();
	}
	public void EventButtonDecisionLeave()
	{
		ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.SwitchToggle);
		LeaveTemple();
		// Scores are saved after the walk-out starts, before the scene changes.
		SaveManager.SaveScores();
	}
	public void EventButtonDecisionBuy()
	{
		ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.SwitchToggle);

		ShowPotionShop();

		// UI elements are refreshed after the new menu is built.
		ScreenBase.RefreshUiElements();
	}
	public void EventButtonDecisionRevive()
	{
		ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.SwitchToggle);

		ShowReviveMenu();

		ScreenBase.RefreshUiElements();
	}
	public void EventButtonReviveCancel()
	{
		ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.SwitchToggle);

		ShowDecisionMenu();

		ScreenBase.RefreshUiElements();
	}
	/// <summary>
	/// Only two handlers exist, so only slots 0 and 1 can be revived from buttons.
	/// </summary>
	public void EventButtonRevive1			(){ ReviveHero(0); }
	public void EventButtonRevive2			(){ ReviveHero(1); }
	public void EventButtonPotionShopBack	()
	{
		ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.SwitchToggle);

		ShowDecisionMenu();
	}
	public void EventButtonBuyPotionSmall	()
	{
		BuyPotion(ItemPotion.PotionSize.Small);
	}
	public void EventButtonBuyPotionBig	()
	{
		BuyPotion(ItemPotion.PotionSize.Big);
	}

	public override void EventSystemButtonBack()
	{
		// The pause handler runs only when Popup.TryCloseAll returns true.
		if(Popup.TryCloseAll())
		{
			EventButtonPause();
		}
		

	}
	
}
