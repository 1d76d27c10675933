/*
 * Quest log popup with three pages switched by a TabView: quest history, dead heroes and
 * statistics. Open builds a single GameState from the current save at Medium tier and hands it to
 * both the hero and statistics pages. The quest page shows up to eight rooms; its rows are cloned
 * from a template once and reused on later openings. While a quest giver is active, a timer makes
 * a marker blink beside the latest room.
 */
using UnityEngine;

public class PopupQuestLog : Popup
{
	public tk2dSprite	v_MarkerCurrent;
	public Container	v_Container_QuestLog;

	Timer	blinker;
	System.Collections.Generic.List<Container> rows;

	public Container 	v_Container_Heroes;
	public StatisticsDisplay 	v_Container_Statistics;

	protected override void OnInitialize()
	{
		// Toggles every 0.5 seconds, so IsForward alternates and drives the marker blink in
		// OnUpdate.
		blinker = new Timer(Timer.eTimerModes.Toggle, 0.5f, true);
		blinker.Restart();
	}
	
	protected override void OnUpdate()
	{
		// The marker blinks on the latest room only while a quest giver is active; otherwise it is hidden.
		if (GameSession.CurrentSave.ActiveQuestGiver != null)
			Extensions.GeneralExtensions.SetVisible( v_MarkerCurrent, blinker.IsForward() );
		else
			Extensions.GeneralExtensions.Deactivate(v_MarkerCurrent);
	}
	
	public override void Open()
	{
		GetComponent<TabView>().Initialize();

		// One snapshot is shared by both pages so they show the same data.
		GameState newCampMan = new GameState(CampaignSave.Tier.Medium, GameSession.CurrentSave);

		SetupPageQuest();

		SetupPageHeroes(newCampMan);

		SetupPageStats(newCampMan);

		base.Open();
	}

	void SetupPageQuest()
	{
		// current part
		v_Container_QuestLog.GetTextMesh(0).text = Extensions.GeneralExtensions.FormatValue(this, TextKey.GUI_GL_T_Campaign) +" "+ (1+(int)GameSession.CurrentSave.CurrentCampaign) +" (";
		// The dungeon text key is Dungeon_1 offset by the campaign index, so the dungeon keys must
		// be consecutive; the campaign is shown 1-based, so index 0 appears as "1".
		v_Container_QuestLog.GetTextMesh(0).text += Extensions.GeneralExtensions.FormatValue(this, (TextKey)(TextKey.Dungeon_1+(int)GameSession.CurrentSave.CurrentCampaign));
		v_Container_QuestLog.GetTextMesh(0).text += ")" + "  " + Globals.Quote + GameSession.FindCurrentNpc().GetQuestData().Name + Globals.Quote;
		v_Container_QuestLog.GetTextMesh(0).Commit();
		
		// list
		if (rows == null)
		{
			rows = new System.Collections.Generic.List<Container>();
			
			Container original = v_Container_QuestLog.GetComponentAt<Container>(1);
			rows.Add(original);
			
			for (int i=0; i<7; i++)
			{
				GameObject obj = PrefabManager.SpawnAndAttach(original.gameObject);
				
				// Sharing the template's parent keeps the copies' local positions in the same
				// space as the template.
				obj.transform.parent = original.transform.parent;
				
				Extensions.GeneralExtensions.SetLocalPosition( obj, Extensions.GeneralExtensions.GetLocalPosition(original).x, Extensions.GeneralExtensions.GetLocalPosition(original).y - 20f*(i+1), Extensions.GeneralExtensions.GetLocalPosition(original).z );

				rows.Add(obj.GetComponent<Container>());
			}
		}
		
		// Always fills exactly eight rows; rooms past index 7 are not listed, and unused rows are
		// blanked.
		for (int i=0; i<8; i++) 
		{
			Container row = rows[i];
			
			row.GetTextMesh(0).SetText( "#"+(i+1).ToString() );
			ShadowTextMesh.Attach(row.GetTextMesh(0));
			ShadowTextMesh.Attach(row.GetTextMesh(1));
			ShadowTextMesh.Attach(row.GetTextMesh(2));
			
			if (i < GameSession.CurrentSave.Rooms.Count)
			{
				QuestRecord data = GameSession.CurrentSave.Rooms[i];
				row.GetTextMesh(1).SetText( DungeonRegistry.GetDungeonName( data.Dungeon ) );
				
				// The quest name is wrapped in quotes and truncated to a width of 145.
				Globals.SetTruncatedText( row.GetTextMesh(2), Globals.Quote + data.GetQuestData().Name + Globals.Quote, 145);

				// With more than eight rooms the last room has no row, so the marker is not moved.
				if (GameSession.CurrentSave.ActiveQuestGiver != null && i == GameSession.CurrentSave.Rooms.Count - 1)
					Extensions.GeneralExtensions.SetLocalY( v_MarkerCurrent, Extensions.GeneralExtensions.GetLocalPosition(row).y );
			}
			else
			{
				row.GetTextMesh(1).SetText(string.Empty);
				row.GetTextMesh(2).SetText(string.Empty);
			}
		}
	}

	void SetupPageHeroes(GameState andQuest)
	{
		for (int i=0; i<andQuest.DeadHeroes.Count; i++)
		{
			// Uses one HeroStatisticsDisplay child per dead hero by index, so v_Container_Heroes
			// needs at least as many children as there are dead heroes.
			v_Container_Heroes.GetComponentAt<HeroStatisticsDisplay>(i).ShowHeroStatistics(andQuest.DeadHeroes[i]);
		}
	}

	void SetupPageStats(GameState andQuest)
	{
		v_Container_Statistics.ShowStatistics(andQuest);
	}
}
