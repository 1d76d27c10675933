/*
 * Builds a progress screen with three tabs (campaigns plus NPCs, heroes, and achievements) by
 * spawning one display prefab per entry, laying the prefabs out in fixed-width grids, and filling
 * each prefab's Container slots from AchievementManager, NpcRegistry and HeroDatabase. BuildScreen
 * loads saved progress and then fills the tabs in order. Each setup method sums a 0–1 completion
 * fraction into its own gauge: v_Gauges 0, 1 and 2. The achievement tab keeps its spawned objects
 * in pAchievementObjects. A click carries the achievement index in the button's pCustomValue, so
 * the screen can show that achievement's details and move the selection marker onto it. Back and
 * exit both return to the title menu.
 */
using System.Collections.Generic;
using UnityEngine;
using Extensions;

public class ScreenProgress : ScreenBase
{
 	// Inspector: Objects
	public TabView v_TabView;
	
	// Public Variables
	public GaugeBar[] v_Gauges;
	
	// Campaigns
	public Container[] v_Campaigns;
	
	// NPCs
	public Transform v_ContainerNPCs;
	/// <summary>
	/// The NPC prefab's Container must provide sprite 0, text 1 and sprite 2, which the NPC loop
	/// fills.
	/// </summary>
	public GameObject v_PrefabNPCProgressDisplay;
	
	// Heroes
	public Transform v_ContainerHeroes;
	public GameObject v_PrefabHeroProgressDisplay;
	public tk2dTextMesh v_TextMesh_HeroesTitle;
	
	// Achievements
	public Transform v_ContainerAchievements;
	public tk2dTextMesh v_TextMesh_AchievementsDescription;
	public tk2dTextMesh v_TextMesh_AchievementsState;
	
	public tk2dSprite v_MarkerAchievements;
	/// <summary>
	/// Stays hidden unless the selected achievement is locked, unlocks no hero, and has progress.
	/// </summary>
	public GaugeBar v_GaugeBar_Achievement_Cumulative;
	public tk2dTextMesh v_GaugeBar_Achievement_Cumulative_Label;
	
	// Private
	List<GameObject> pAchievementObjects; 
 	// Constant. NPC, Hero and Achievement display constant variables.
 	readonly int k_NPCsInRowContainer = 6;
 	/// <summary>
 	/// Column counts per grid row; each layout loop starts a new row when its column counter
 	/// reaches the matching constant.
 	/// </summary>
 	readonly int k_HeroesInRowContainer = 3;
 	readonly int k_AchievementsInRowContainer = 4;
	
	// Color constants.
	readonly float k_CampaignPercentage = 0.4f;
	/// <summary>
	/// Orange, used for locked achievements and for heroes without progress.
	/// </summary>
	readonly Color k_Color_7 = new Color32( 255, 128, 0, 255 );
	/// <summary>
	/// Green, used for unlocked achievements and for heroes with progress.
	/// </summary>
	readonly Color k_Color_8 = new Color32( 0, 255, 0, 255 );
 	
	/// <summary>
	/// The achievement setup ends by selecting achievement 0, so it relies on its own objects being
	/// spawned earlier in the same call.
	/// </summary>
	protected override void BuildScreen ()
	{	
		SaveManager.LoadProgress();
		AudioControlInstance.PlayMusic( AudioControl.eMusicTracks.Screen_Progress );
		
		v_TabView.Initialize();		 
		SetupCampaignsProgressDisplay();
		
		SetupHerosProgressDisplay();
		SetupAchievementTab();
	}
	
	// Setup the first tab's components
	void SetupCampaignsProgressDisplay()
	{
		// Collects the whole first gauge: completed campaigns add up to k_CampaignPercentage
		// (0.4), and the NPC ranks below add up to the remaining 0.6.
		float percentageCampaigns = 0;
		// Exactly three campaigns, cast from the loop index to eCampaigns and matched to
		// v_Campaigns[i], so v_Campaigns needs at least three entries.
		for( int i=0; i<3; i++ )
		{
			CampaignSave.eCampaigns eCampaign = (CampaignSave.eCampaigns)i;
			DualCounter stats = AchievementManager.GetCampaign( eCampaign );
			Container container = v_Campaigns[i];
			
			// The campaign's profile is looked up by CampaignPlace followed by 1, 2 or 3. Slot 0
			// shows its first quest's name and slot 3 shows the profile's name.
			container.GetTextMesh( 0 ).SetText( NpcRegistry.FindProfileByPlace( NpcRegistry.CampaignPlace + (i+1).ToString() ).GetQuest(1).Name );
			// Slot 1 takes the second counter and slot 2 the first, so the slots show the counters
			// in reverse getter order.
			container.GetTextMesh( 1 ).SetText( stats.GetSecondCount().ToString() );
			container.GetTextMesh( 2 ).SetText( stats.GetFirstCount().ToString() );
			container.GetTextMesh( 3 ).SetText( NpcRegistry.FindProfileByPlace( NpcRegistry.CampaignPlace + (i+1).ToString() ).Name );
			// Sprite 4 is visible only while the campaign is still locked.
			GeneralExtensions.SetVisible( container.GetSprite( 4 ), !AchievementManager.IsCampaignUnlocked( eCampaign ) );
			
			if( AchievementManager.IsCampaignCompleted( eCampaign ) )
			{
				container.GetSprite( 5 ).SetSprite( "Progress_Icon_Campaign_Finished" );
				// Each completed campaign adds 0.4 / 3 ≈ 0.133, so all three together give 0.4.
				percentageCampaigns += k_CampaignPercentage / 3f;
			}
			else
				container.GetSprite( 5 ).SetSprite( "Progress_Icon_Campaign_Unfinished" );
		}
		
		// Setup the NPCs progress tab
		
		float percentageNPCsMaintained = 1-k_CampaignPercentage;
		// Splits the 0.6 NPC share evenly across NPCs and then across rank steps. For example,
		// with 10 NPCs and a rank span of 4, each step is worth 0.6 / 10 / 4 = 0.015.
		float percentageNPCs = percentageNPCsMaintained / AchievementManager.GetNpcCount();
		float percentageNPC = percentageNPCs / (NpcRank.MaxRank - NpcRank.MinRank);
		
		// Display Container Settings
		float containerWidth = 300;
		// 300 / 6 gives 50 per column. Starting at -150 + 25 = -125 places column centres at -125,
		// -75, …, 125, and each row sits 68 units below the one before.
		float width = Mathf.Floor( containerWidth / k_NPCsInRowContainer ); // Floor this
		float xPosition = -150 + width/2;
		
		int heightCount = 0;
		int widthCount = 0;
		
		List<NpcRank>.Enumerator npcEnumerator = AchievementManager.GetNPCEnumerator();
		while( npcEnumerator.MoveNext() )
		{
			GameObject NPCObject = PrefabManager.SpawnAndAttach( v_PrefabNPCProgressDisplay );
			GeneralExtensions.SetParent( NPCObject.transform, v_ContainerNPCs );
			// The position uses the counters before they advance, so the first NPC lands at (-125,
			// 0).
			GeneralExtensions.SetLocalPosition( NPCObject, xPosition + (width*widthCount), -68f * heightCount, 0f );
			
			widthCount++;
			
			// After the sixth column, widthCount resets and the next NPC starts a new row.
			if( widthCount == k_NPCsInRowContainer )
			{
				heightCount++;
				widthCount = 0;
			}
			
			NpcRank npcData = npcEnumerator.Current;
			Container container = NPCObject.GetComponent<Container>();
			// Sprite names are built from the NPC ID and rank, so the sprite collection must
			// contain names that match these patterns.
			container.GetSprite( 0 ).SetSprite( "NPC_" + npcData.GetNPCID().ToString() + "_Idle_1" );
			container.GetTextMesh( 1 ).SetText( NpcRegistry.GetProfile( npcData.GetNPCID() ).Name );
			container.GetSprite( 2 ).SetSprite( "NPC_Level_" + npcData.GetRank().ToString() );
		
			// Rank 1 adds nothing, and with the 0.015 step above a rank 3 NPC adds 0.03. The NPC
			// share reaches the full 0.6 only when rank minus 1 equals MaxRank minus MinRank for
			// every NPC.
			percentageCampaigns += percentageNPC * (npcData.GetRank()-1);
		}
		
		// Update the progress % gauge.
		v_Gauges[0].SetPercent( percentageCampaigns );
	}
	
	// Setup the second tab's components
	void SetupHerosProgressDisplay()
	{
		// 280 / 3 floors to 93 per column. xStart is -150 + 46.5 = -103.5, which gives columns at
		// -103.5, -10.5 and 82.5, with rows 73 units apart starting at y = 1.
		float containerWidth = 280;
		float width = Mathf.Floor( containerWidth / k_HeroesInRowContainer ); // Floor this
		float xStart = -150 + width/2;
		
		float percentagePlayerability = 0;
		// Each hero class is worth 1 / GetHeroClassCount(): half for being unlocked and half for
		// having progress. With 30 classes, an unlocked hero with progress adds 1/30.
		float percentagePlayableHero = 1f / AchievementManager.GetHeroClassCount();

		// Define list of playable heroes.
		List<HeroDatabase.eHeroesClasses> listOfPlayableHeroClasses = new List<HeroDatabase.eHeroesClasses>() {
			HeroDatabase.eHeroesClasses.DwarfWarrior,
			HeroDatabase.eHeroesClasses.Adventurer,
			HeroDatabase.eHeroesClasses.Skyguardian,
			HeroDatabase.eHeroesClasses.Wolfrider,
			HeroDatabase.eHeroesClasses.Enchantress,
			HeroDatabase.eHeroesClasses.Herbalist,
			HeroDatabase.eHeroesClasses.Warrioress,
			HeroDatabase.eHeroesClasses.Huntsman, 
			HeroDatabase.eHeroesClasses.Warmage, 
			HeroDatabase.eHeroesClasses.Rogue, 
			HeroDatabase.eHeroesClasses.Priest, 
			HeroDatabase.eHeroesClasses.Barbarian, 
			HeroDatabase.eHeroesClasses.Alchemist, 
			HeroDatabase.eHeroesClasses.Bard, 
			HeroDatabase.eHeroesClasses.Brewmaster, 
			HeroDatabase.eHeroesClasses.Assassin, 
			HeroDatabase.eHeroesClasses.Gadgeteer, 
			HeroDatabase.eHeroesClasses.Halfling, 
			HeroDatabase.eHeroesClasses.Paladin,
			HeroDatabase.eHeroesClasses.Pirate, 
			HeroDatabase.eHeroesClasses.Plaguebringer, 
			HeroDatabase.eHeroesClasses.Shadowmancer, 
			HeroDatabase.eHeroesClasses.Witch, 
			HeroDatabase.eHeroesClasses.Aeromancer, 
			HeroDatabase.eHeroesClasses.Geomancer, 
			HeroDatabase.eHeroesClasses.Hammerphant,
			HeroDatabase.eHeroesClasses.Undying, 
			HeroDatabase.eHeroesClasses.Psionic, 
			HeroDatabase.eHeroesClasses.Shapeshifter,
			HeroDatabase.eHeroesClasses.Lich
		};
		
		int heightCount = 0;
		int widthCount = 0;
		// Counts unlocked heroes for the title text, not heroes with progress.
		int heroesOwnedCount = 0;
		
		// Builds one display per listed class, in list order. The gauge reaches 1 only if all 30
		// listed classes are unlocked and have progress, and GetHeroClassCount() returns 30.
		foreach( HeroDatabase.eHeroesClasses eHeroClass in listOfPlayableHeroClasses )
		{
			GameObject displayObject = PrefabManager.SpawnAndAttach( v_PrefabHeroProgressDisplay );
			GeneralExtensions.SetParent( displayObject.transform, v_ContainerHeroes );
			GeneralExtensions.SetLocalPosition( displayObject, xStart + (width*widthCount), 1 - (73*heightCount), 0f );
			
			widthCount++;
			
			if( widthCount == k_HeroesInRowContainer )
			{
				heightCount++;
				widthCount = 0;
			}
			
			HeroData heroDB = HeroDatabase.GetHero( eHeroClass );
			DualCounter heroStats = AchievementManager.GetHeroClass( eHeroClass );
			bool isHeroUnlocked = AchievementManager.IsHeroUnlocked( eHeroClass );
			// Here "owned" means HasHeroClassProgress. It colours the name and adds the second
			// half of the hero's share, independently of whether the hero is unlocked.
			bool isHeroOwned = AchievementManager.HasHeroClassProgress( eHeroClass );
			
			Container container = displayObject.GetComponent<Container>();
			container.GetComponentAt<Animation2D>(0).Refresh( true, CharacterHero.GetSpriteName( eHeroClass, Character.eAnimationFrames.Idle1 ), true );
			// Locked heroes are drawn as a black silhouette of their idle frame.
			container.GetComponentAt<Animation2D>(0).SetColor( isHeroUnlocked ? Color.white : Color.black );
			
			container.GetTextMesh(2).SetText( heroDB.Biography );
			container.GetTextMesh(2).SetColor( isHeroOwned ? k_Color_8 : k_Color_7 );

			if( isHeroUnlocked )
			{
				// Unlocked heroes get sprite 1 hidden, both counters shown in slots 3 and 4, and
				// sprites 5 and 6 activated. The else branch reverses each of these and blanks
				// both texts.
				GeneralExtensions.Deactivate( container.GetSprite(1) );
				container.GetTextMesh(3).SetText( heroStats.GetSecondCount().ToString() );
				container.GetTextMesh(4).SetText( heroStats.GetFirstCount().ToString() );
			
				GeneralExtensions.Activate( container.GetSprite(5) );
				GeneralExtensions.Activate( container.GetSprite(6) );
				
				heroesOwnedCount++;
				
				percentagePlayerability += percentagePlayableHero * 0.5f;
			}
			else
			{
				GeneralExtensions.Activate( container.GetSprite(1) );
				container.GetTextMesh(3).SetText(string.Empty);
				container.GetTextMesh(4).SetText(string.Empty);
				
				GeneralExtensions.Deactivate( container.GetSprite(5) );
				GeneralExtensions.Deactivate( container.GetSprite(6) );
			}
			
			if( isHeroOwned )
				percentagePlayerability += percentagePlayableHero * 0.5f;
		}
		
		// Update the progress % gauge.
		v_Gauges[1].SetPercent( percentagePlayerability );
		// The localized title's "*" is replaced with unlocked / total, for example "12 / 30".
		v_TextMesh_HeroesTitle.SetText( LocalizeKey( TextKey.GUI_PR_T_InfoHeroes ).Replace( "*",  heroesOwnedCount.ToString() + " / " + AchievementManager.GetHeroClassCount().ToString() ) );
	}
	
	void SetupAchievementTab()
	{
		Graveyard.CountAvailableTombstones();
		
		// Rebuilt on every call. Entry i matches achievement index i, which
		// UpdateAchievementTabCumulative relies on to place the marker.
		pAchievementObjects = new List<GameObject>();
		
		float containerWidth = 280;
		// 280 / 4 gives 70 per column, starting at -150 + 35 = -115. That places columns at -115,
		// -45, 25 and 95, with rows 60 units apart from y = 1.
		float width = Mathf.Floor( containerWidth / k_AchievementsInRowContainer ); // Floor this
		float xStart = -150 + width/2;
		
		float percentageNPCsMaintained = 0;
		// Each unlocked achievement adds 1 / count to the third gauge, so 5 of 20 unlocked gives
		// 0.25. Despite its name, percentageNPCsMaintained holds this achievement total.
		float percentageNPCsMaintained_Achievement = 1f / AchievementManager.GetAchievementCount();
		
		int heightCount = 0;
		int widthCount = 0;
		for( int i=0; i<AchievementManager.GetAchievementCount(); i++ )
		{
			GameObject achievementObject = PrefabManager.SpawnAndAttach( v_PrefabManager.v_Prefab_Achievement );
			pAchievementObjects.Add( achievementObject );
			GeneralExtensions.SetParent( achievementObject.transform, v_ContainerAchievements );
			
			GeneralExtensions.SetLocalPosition( achievementObject, xStart + (width*widthCount), 1  - (60*heightCount), 0f );
			
			widthCount++;
			
			if( widthCount == k_AchievementsInRowContainer )
			{
				heightCount++;
				widthCount = 0;
			}
			
			Achievement stat = AchievementManager.GetAchievement(i);
			Container containerAchievement = achievementObject.GetComponent<Container>();
			
			containerAchievement.GetTextMesh(2).SetText( stat.GetTitle() );
			containerAchievement.GetTextMesh(2).SetColor( stat.IsUnlocked() ? k_Color_8 : k_Color_7 );

			if( stat.IsUnlocked() )
			{
				// Achievement has been awarded to player
				GeneralExtensions.Activate( containerAchievement.GetSprite(0) );
				containerAchievement.GetSprite(0).SetSprite( stat.GetAchievementKey() );
				// Unlocked entries show their own icon, named by GetAchievementKey, on sprite 0
				// with a shadow, and hide sprite 1. Locked entries reverse both sprites.
				Shadow.GetOrAttach( v_PrefabManager.v_Prefab_Shadow, containerAchievement.GetSprite(0) );

				
				GeneralExtensions.Deactivate( containerAchievement.GetSprite(1) );
				percentageNPCsMaintained += percentageNPCsMaintained_Achievement;
			}
			else
			{
				GeneralExtensions.Deactivate( containerAchievement.GetSprite(0) );
				GeneralExtensions.Activate( containerAchievement.GetSprite(1) );
			}
			
			// The button stores the loop index, which OnAchievementClicked passes back to select
			// this achievement.
			containerAchievement.GetButton( 3 ).ButtonDownEvent += OnAchievementClicked;
			containerAchievement.GetButton( 3 ).pCustomValue = i;
		}
		
		// Update the progress % gauge.
		v_Gauges[2].SetPercent( percentageNPCsMaintained );
		
		// Display the zeroeth' element in this 
		UpdateAchievementTabCumulative(0);
	}
	
	protected override void UpdateScreen ()
	{
		// Nothing updates per frame; the screen is built once in BuildScreen.
		return;
	}
	
	public void EventButtonExit()
	{
		// Fades to black into the title menu scene.
		ChangeScene( eScenes.eSceneTitleMenu, false, Fading.eFadingColors.Black, 0f );
	}
	
	/*
	 * Update the 'Achievements' tab details for the selected achievement.
	 */ 
	void UpdateAchievementTabCumulative( int achievementIndex )
	{
		// Get the relevant achievement object.
		Achievement stat = AchievementManager.GetAchievement(achievementIndex);
		
		// Update the description of the achievement.
		v_TextMesh_AchievementsDescription.SetText( stat.GetDescription() );
		
		// The cumulative gauge is hidden first and shown again only in the locked, no-hero,
		// has-progress branch below.
		GeneralExtensions.Deactivate( v_GaugeBar_Achievement_Cumulative );
		
		if( stat.HasUnlockedHero() )
		{
			// Achievements that unlock a hero name that hero by its Biography text. Once unlocked
			// they show a starred line; before that they show the "unlocks" text.
			string heroName = HeroDatabase.GetHero( stat.GetUnlockedHero() ).Biography;
			
			// Update the state text.
			if( stat.IsUnlocked() )
				v_TextMesh_AchievementsState.SetText("*** " + LocalizeKey(TextKey.Achievement_HeroUnlocked) + ": " + heroName + "! ***");
			else
				v_TextMesh_AchievementsState.SetText( LocalizeKey(TextKey.Achievement_UnlocksHero) + ": " + heroName );
		}
		else
		{
			if( stat.IsUnlocked() )
				v_TextMesh_AchievementsState.SetText("*** " + LocalizeKey(TextKey.Achievement_AchievementUnlocked) + "! ***");
			else
			{
				v_TextMesh_AchievementsState.SetText(string.Empty);
				
				if( stat.HasProgress() )
				{
					GeneralExtensions.Activate( v_GaugeBar_Achievement_Cumulative );
					
					int cumulated = stat.GetProgress();
					int target = stat.GetMaxProgress();
					
					v_GaugeBar_Achievement_Cumulative_Label.SetText( cumulated.ToString() + " / " + target.ToString() );
					// For example, 7 of 20 shows "7 / 20" and fills 0.35 of the bar.
					v_GaugeBar_Achievement_Cumulative.SetPercent( (float)cumulated / (float)target );	
				}
			}
		}
		
		// In every branch, the state text is green once unlocked and orange otherwise.
		v_TextMesh_AchievementsState.SetColor( stat.IsUnlocked() ? k_Color_8 : k_Color_7 );
		// The marker moves to the selected achievement's grid cell; the Vector2 cast keeps only
		// the x and y of its local position.
		GeneralExtensions.SetLocalPosition( v_MarkerAchievements, (Vector2)GeneralExtensions.GetLocalPosition( pAchievementObjects[achievementIndex] ) );
	}

	public void OnAchievementClicked( tk2dButton sender )
	{
		// pCustomValue holds the index set when the achievement grid was built.
		UpdateAchievementTabCumulative( sender.pCustomValue );
		AudioControlInstance.PlayMenuSound( AudioControl.eSoundsMenu.Click );
	}
	
	public override void EventSystemButtonBack()
	{
		// The system back button behaves the same as the exit button.
		EventButtonExit();
	}
}
