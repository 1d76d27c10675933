/*
 * Shows saved high-score entries as a scrollable row of tombstones, with a statistics panel for
 * the selected one. BuildScreen loads the entries and spawns one tombstone per entry, named after
 * its list index. It wires each tombstone's button to EventSelectTombstone, which reads that index
 * back from the name and passes the entry to DisplayTombstoneInfo to fill the panels.
 * CountAvailableTombstones is a static, cached count of Low-tier entries.
 */
using Extensions;
using System.Collections.Generic;
using UnityEngine;

// Screen for viewing past leaderboards.
//
public class Graveyard : ScreenBase
{
	#region Constants
	
	private static readonly float kGraveyardWidth  = 380.0f;
	private static readonly float kTombstoneWidth  =  80.0f;
	private static readonly float kTombstonePadding = 30.0f;
	private static readonly float kTombstoneY = 0.0f;
	
	private static readonly int	  kCloudsSpeed = -6;
	
	#endregion
	
	#region Fields
	
	// Prefabs, containers and objects.
	public GameObject        v_Prefab_Tombstone;
	public GameObject        v_ContainerTombstones;
	public GameObject        v_ContainerStatistics;
	public GameObject        v_Scrolling;
	public CloudLayer        v_Clouds;
	public GameObject        v_Ghost;
	public tk2dSprite        v_Background;
	public Scrollbar         v_ScrollbarGraveyard;
	public Scrollbar         v_ScrollbarStatistics;

	// Texts.
	public tk2dTextMesh      v_SpeechBubbleGravedigger;
	public tk2dTextMesh      v_SpeechBubbleGhost;
	
	public HeroStatisticsDisplay[] v_Heroes;
	public StatisticsDisplay v_StatisticsDisplay;
	
	public tk2dTextMesh      v_TextCampaign;
	
	public tk2dTextMesh[] v_TextsDungeonsColumns;
	public tk2dTextMesh[] v_TextsNPCsColumns;
	
	private List<GameState> mLeaderboardEntries;
	/// <summary>
	/// A value below zero means the count has not been computed yet; the first call to
	/// CountAvailableTombstones fills it and later calls reuse it.
	/// </summary>
	private static int mDefeatedHeroExtrasCount = -1;

	#endregion
	
	
	#region Inherited
	
	protected override void BuildScreen()
	{
		// Start playing the Graveyard music.
		AudioControlInstance.PlayMusic(AudioControl.eMusicTracks.Screen_Graveyard);
		
		mLeaderboardEntries = null;
		SaveManager.LoadHighScores(ref mLeaderboardEntries);
		
		v_ContainerStatistics.Deactivate();
		
		if (mLeaderboardEntries.IsEmpty())
		{
			v_SpeechBubbleGravedigger.SetText(GetLocalizedText(TextKey.Graveyard_Title_Empty, false));
		}
		else if (mLeaderboardEntries.Count == 1)
		{
			v_SpeechBubbleGravedigger.SetText(mLeaderboardEntries.Count.ToString() + " " + GetLocalizedText(TextKey.Graveyard_Title_Single, false));
		}
		else
		{
			string text = mLeaderboardEntries.Count.ToString();

			// Counts above 999 put the label on the next line, so "1000" is followed by a newline
			// while "12" is followed by a space.
			if (mLeaderboardEntries.Count > 999)
			{
				text += "\n";
			}
			else
			{
				text += " ";
			}

			v_SpeechBubbleGravedigger.SetText(text + GetLocalizedText(TextKey.Graveyard_Title_Multiple, false));
		}
		
		v_Clouds.Initialize(kCloudsSpeed, string.Empty);
		
		int count = 0;
		int graveCount = 0;
		List<tk2dSprite> tombstones = new List<tk2dSprite>();
		
		// Walks the list backwards, so the last entry takes display slot 0 on the left; count is
		// the slot and i stays the list index.
		for (int i = mLeaderboardEntries.Count - 1; i >= 0; --i)
		{
			// Instantiate the tombstone prefab, hook up its button, attach it to the graveyard, then set the sprite for its state.
			tk2dSprite tombstone = PrefabManager.SpawnAndAttach(v_Prefab_Tombstone).GetComponent<tk2dSprite>();
			tombstones.Add(tombstone);
			
			tk2dButton btn = tombstone.GetComponentInChildren<tk2dButton>();
			btn.ButtonDownEvent += new tk2dButton.ButtonHandlerDelegate(EventSelectTombstone);
			
			tombstone.SetParent(v_ContainerTombstones.transform);
			// The first tombstone sits at x=80, and each one after moves 110 further right: 80,
			// 190, 300...
			tombstone.SetLocalPosition(kTombstoneWidth + (kTombstoneWidth + kTombstonePadding) * count, kTombstoneY, 0f);
			// EventSelectTombstone splits this name on '_' and parses the second part as the list
			// index, so the format must stay as it is and the name must be set before that handler
			// first runs below.
			tombstone.name = "Tombstone_" + i;
			
			// Set the right tombstone texture variant.
			switch (mLeaderboardEntries[i].Difficulty)
			{
				case CampaignSave.Tier.Low:
					tombstone.SetRandomFrame("Graveyard_Grave_");
					graveCount++;
					break;
				case CampaignSave.Tier.Medium:
					tombstone.SetRandomFrame("Graveyard_Victory_");
					break;
				case CampaignSave.Tier.High:
					tombstone.SetRandomFrame("Graveyard_Abandoned_");
					break;
			}
			
			Shadow.CreateShadow(v_PrefabManager.v_Prefab_Shadow, tombstone, 1.0f, 0.0f);
			
			if (count == 0)
			{
				// The first tombstone spawned, which belongs to the last list entry, is selected
				// so the panel is filled when the screen opens.
				EventSelectTombstone(btn);
			}
			
			++count;
		}
		
		v_ScrollbarGraveyard.Initialize();
		v_ScrollbarStatistics.Initialize();
		
		if (mLeaderboardEntries.IsEmpty())
		{
			v_Ghost.Deactivate();
			v_ScrollbarGraveyard.v_ScrollValueMax = 0;
			v_ScrollbarStatistics.v_ScrollValueMax = 0;
		}
		else
		{
			// The graveyard scroll range is the last tombstone's x plus padding, minus 300,
			// floored at 0. With 10 entries, x=1070, so the range is 1070+30-300=800.
			v_ScrollbarGraveyard.v_ScrollValueMax = Globals.RoundToInt(Globals.ClampNonNegativeFloat(tombstones.Last().GetLocalPosition().x + kTombstonePadding - 300.0f));
			v_ScrollbarStatistics.SetValue(v_ScrollbarStatistics.v_ScrollValueMax, true);
			v_ScrollbarStatistics.SetValue(0, false);
		}
		
		SaveManager.LoadProgress();
		
		// graveCount is the number of Low-tier entries, the same value that
		// CountAvailableTombstones computes.
		AchievementManager.ProcessIntValue(graveCount);
	}
	
	protected override void UpdateScreen()
	{
		if (Globals.pPause) return;
		
		// Move the background.
		float positionX = v_Scrolling.GetLocalPosition().x * 0.75f % kGraveyardWidth;
		v_Background.SetLocalX(positionX);
	}

	#endregion
	
	#region Utility Functions 

	private void DisplayTombstoneInfo(GameState pEntry)
	{
		v_ContainerStatistics.Activate();
		
		switch (pEntry.Difficulty)
		{
			case CampaignSave.Tier.Low:
				v_SpeechBubbleGhost.text = GetLocalizedText(TextKey.Graveyard_Tombstone_Defeat, false);
				break;
			case CampaignSave.Tier.Medium:
				v_SpeechBubbleGhost.text = GetLocalizedText(TextKey.Graveyard_Tombstone_Victory, false);
				break;
			case CampaignSave.Tier.High:
				v_SpeechBubbleGhost.text = GetLocalizedText(TextKey.Graveyard_Tombstone_Abandoned, false);
				break;
		}
		v_SpeechBubbleGhost.text += "\n" + Globals.FormatDate(pEntry.GameVersion);
		v_SpeechBubbleGhost.Commit();
		
		// Campaign is zero-based, so campaign 0 shows "1", its quest label, and in quotes the name
		// of quest 1 from the profile at place CampaignPlace + "1".
		v_TextCampaign.SetText((1 + (int)pEntry.Campaign).ToString() + " (" + GetLocalizedText(TextKey.Graveyard_Quest0 + (int)pEntry.Campaign, true) + ")  " +
								Globals.Quote +
							   NpcRegistry.FindProfileByPlace(NpcRegistry.CampaignPlace + (1 + (int)pEntry.Campaign).ToString()).GetQuest(1).Name +
			                   Globals.Quote);
		
		v_TextsDungeonsColumns[2].SetText(string.Empty);
		v_TextsDungeonsColumns[4].SetText(string.Empty);
		v_TextsNPCsColumns[2].SetText(string.Empty);
		v_TextsNPCsColumns[4].SetText(string.Empty);
		
		v_TextsDungeonsColumns[0].SetText(GetLocalizedText(TextKey.Graveyard_Quests_Dungeons, false));
		v_TextsNPCsColumns[0].SetText(GetLocalizedText(TextKey.Graveyard_Quests_NPCs, false));
		
		// Dungeons[i] is paired with Npcs[i], so Npcs needs at least as many entries as Dungeons.
		// Entries 0 to 3 go into column 2 and the rest into column 4.
		for (int i = 0; i < pEntry.Dungeons.Count; i++)
		{
			string addText      = DungeonRegistry.GetDungeonName(pEntry.Dungeons[i]) + "\n";
			string addTextCond  = NpcRegistry.GetProfile(pEntry.Npcs[i]).Name + "\n";
			
			if (i < 4)
			{
				v_TextsDungeonsColumns[2].text += addText;
				v_TextsNPCsColumns[2].text += addTextCond;
			}
			
			if (i >= 4)
			{
				v_TextsDungeonsColumns[4].text += addText;
				v_TextsNPCsColumns[4].text += addTextCond;
			}
		}
			
		// Both arrays are indexed up to the dungeon array's length, so the NPC array must be at
		// least as long.
		for(int i = 0; i < v_TextsDungeonsColumns.Length; i++)
		{
			v_TextsDungeonsColumns[i].Commit();
			v_TextsNPCsColumns[i].Commit();
		}
		
		// DeadHeroes must not hold more entries than v_Heroes has panels.
		for(int i = 0; i < pEntry.DeadHeroes.Count; i++)
		{
			v_Heroes[i].ShowHeroStatistics(pEntry.DeadHeroes[i]);
		}
		
		v_StatisticsDisplay.ShowStatistics(pEntry);
	}
	
	/// <summary>
	/// Orders text meshes top to bottom (higher y first), then left to right when y is equal.
	/// </summary>
	private static int SortTombstonesPositions(tk2dTextMesh a, tk2dTextMesh b)
	{
		// Sort by vertical first
		int result = b.GetLocalPosition().y.CompareTo(a.GetLocalPosition().y);

		if (result == 0)
		{
			// Order by horizontal, if necessary
			result = a.GetLocalPosition().x.CompareTo(b.GetLocalPosition().x);
		}
		
		return result;
	}
	
	private List<tk2dTextMesh> GetScoresSorted(Transform pEntryContainer)
	{
		tk2dTextMesh[] textMeshes = pEntryContainer.GetComponentsInChildren<tk2dTextMesh>();
		List<tk2dTextMesh> textMeshesSorted = new List<tk2dTextMesh>();
		
		foreach (tk2dTextMesh textMesh in textMeshes)
		{
			if (!textMesh.IsAShadow())
			{
				textMeshesSorted.Add(textMesh);
			}
		}
		
		// Sort by the position of the identifier
		textMeshesSorted.Sort(SortTombstonesPositions);
		
		return textMeshesSorted;
	}
	
	/// <summary>
	/// ": " is added only when the lookup is non-empty and pAdditionalColon is true, so an empty
	/// result stays empty.
	/// </summary>
	public static string GetLocalizedText(TextKey pKey, bool pAdditionalColon = true)
	{
		// Retrieve the key.
		string text = LocalizeKey(pKey);
		
		// Colon.
		if (text != string.Empty && pAdditionalColon)
		{
			text += ": ";
		}
		
		// Done.
		return text;
	}
	
	public static string GetLocalizedText(TextKey pKey, int pValue)
	{
		return GetLocalizedText(pKey, true) + Globals.GetLocaleNumber(pValue);
	}

	#endregion
	
	#region Public Functions

	public static int CountAvailableTombstones()
	{
		// Computed lazily, once.
		if (mDefeatedHeroExtrasCount < 0)
		{
			List<GameState> tmpLeaderboardEntries = null;
			// The entries are loaded on their own rather than from mLeaderboardEntries, so this
			// works without the screen being built.
			SaveManager.LoadHighScores(ref tmpLeaderboardEntries);

			mDefeatedHeroExtrasCount = 0;

			foreach (GameState entry in tmpLeaderboardEntries)
			{
				if (entry.Difficulty == CampaignSave.Tier.Low)
				{
					mDefeatedHeroExtrasCount++;
				}
			}
		}

		return mDefeatedHeroExtrasCount;
	}
	
	#endregion

	#region Callbacks

	public void EventSelectTombstone(tk2dButton pCaller)
	{
		// The ghost is placed 2 units left of the tombstone, so a tombstone at x=190 puts it at
		// 188. Both lines read the button's parent, so the button must be a direct child of the
		// tombstone.
		v_Ghost.SetLocalX(pCaller.transform.parent.GetLocalPosition().x - 2.0f);
		DisplayTombstoneInfo(mLeaderboardEntries[int.Parse(pCaller.transform.parent.gameObject.name.Split('_')[1])]);
	}

	public void EventButtonExit()
	{
		// Go Back to the Title.
		ChangeScene(eScenes.eSceneTitleMenu, false, Fading.eFadingColors.Black, 0f);
	}
	
	public override void EventSystemButtonBack()
	{
		// Exits to the title only when TryCloseAll returns true; otherwise the back press stays on
		// this screen.
		if (Popup.TryCloseAll())
		{
			EventButtonExit();
		}
	}

	#endregion
}
