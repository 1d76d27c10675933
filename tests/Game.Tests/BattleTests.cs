/*
 * These xUnit tests exercise the battle. Most of them build the battle screen through TestScene,
 * advance frames with RunUntil until a state is reached, then fire BattleGUI event handlers as a
 * player would. They then check health, status effects, the log, and which level the engine is
 * asked to load next. The remaining tests call item behaviours, attack handlers, the enemy target
 * selector and status-effect ticks directly on characters spawned through GameSession.
 * GameSession, the save and MonsterDatabase entries are global state that tests change before
 * spawning. The static NextLevel field is shared by the tests that go through BattleAtHand.
 */
using System.Collections.Generic;
using Xunit;

public class BattleTests
{
	static BattleLogic Battle()
	{
		// The callback wires the logic's Action and BattleGUI children before Battle returns.
		// BattleGUI gets a link back to the logic, two three-entry X arrays and a marker prefab
		// carrying Animation2DSync, and Placeholders.Fill is applied last.
		return TestScene.Screen<BattleLogic>(eScenes.eSceneBattle, logic =>
		{
			Placeholders.Fill(logic.v_Action = TestScene.Child(logic.gameObject, "Action").AddComponent<Action>());
			logic.v_BattleGUI = TestScene.Child(logic.gameObject, "BattleGUI").AddComponent<BattleGUI>();
			// The tests fire events on v_BattleGUI but read state from the logic, so the GUI is
			// given this link back to the logic.
			logic.v_BattleGUI.v_BattleLogic = logic;
			logic.v_BattleGUI.v_HeroX = new float[] { 60f, 90f, 120f };
			logic.v_BattleGUI.v_HeroXBeforeIntro = new float[] { 0f, 30f, 60f };
			logic.v_BattleGUI.v_Prefab_Marker = TestScene.Widget(logic.gameObject, "Marker");
			logic.v_BattleGUI.v_Prefab_Marker.AddComponent<Animation2DSync>();
			Placeholders.Fill(logic.v_BattleGUI);
		});
	}

	[Fact]
	public void BattleStartsWithTheRoomsEnemiesAndGivesTheHeroesTheTurn()
	{
		// InDungeon runs before the screen is built, so the room the battle reads from GameSession
		// is already in place.
		TestScene.InDungeon();
		BattleLogic battle = Battle();

		EnemyGroup room = GameSession.GetCurrentSceneInfo();
		// The first enemy slot must match the room's first member, and the room must yield three
		// enemies.
		Assert.Equal(room.Members[0], battle.EnemySlots[0].Kind);
		Assert.Equal(3, battle.GetEnemies().Count);
		// RunUntil advances frames until the predicate holds and reports whether it did. The
		// heroes' turn arrives as SelectHand.
		Assert.True(TestScene.RunUntil(() => battle.GetState() == BattleGUI.BattleState.SelectHand));
	}

	[Fact]
	public void HeroStrikesTheChosenEnemyAndTheLogShowsIt()
	{
		TestScene.InDungeon();
		BattleLogic battle = Battle();
		Assert.True(TestScene.RunUntil(() => battle.GetState() == BattleGUI.BattleState.SelectHand));
		CharacterEnemy target = battle.EnemySlots[1];
		int health = target.GetHealth();
		int heroHealth = battle.Heroes[0].GetHealth();

		// EventSelectHand_1_1 picks the first hero's first hand and moves the GUI to SelectTarget.
		// EventTargetEnemy2 then aims at EnemySlots[1], which is why that slot is the target.
		battle.v_BattleGUI.EventSelectHand_1_1();
		Assert.Equal(BattleGUI.BattleState.SelectTarget, battle.GetState());
		battle.v_BattleGUI.EventTargetEnemy2();
		Assert.Equal(BattleGUI.BattleState.Waiting, battle.GetState());
		Assert.True(TestScene.RunUntil(() => battle.GetState() == BattleGUI.BattleState.SelectHand));

		// a sword of price 10 and rank 1 at an output of 1.0 against no defence, neutral elements
		Assert.Equal(health - 11, target.GetHealth());
		// The untouched first slot shows that only the chosen enemy was hit.
		Assert.Equal(health, battle.EnemySlots[0].GetHealth());
		// The log textbox must have moved off its empty-log text.
		Assert.NotEqual("Logscreen_Empty", battle.v_BattleGUI.v_LogScreen.v_Textbox.text);

		// the enemies then took their turn on the front hero and handed the turn back
		Assert.True(battle.Heroes[0].GetHealth() < heroHealth);
	}

	[Fact]
	public void TheRoomsMonstersHaveElementsAndStatusEffects()
	{
		TestScene.InDungeon();
		List<CharacterEnemy> enemies = Battle().GetEnemies();

		// At least one of the room's monsters must be non-neutral, and at least one must have a
		// hit carrying an effect.
		Assert.Contains(enemies, e => e.GetData().Element != eElements.Neutral);
		Assert.Contains(enemies, e => e.GetData().Hits.Exists(a => a.Effects.Exists(s => s.HasEffect())));
	}

	[Fact]
	public void TheSecondCampaignsMonstersHaveAQuarterMoreHealth()
	{
		TestScene.NewParty();
		TestScene.Prefabs();
		int first = GameSession.SpawnEnemy(MonsterDatabase.MonsterId.HauntedMansion_Ghost).GetMaxHealth();

		// The campaign is switched and RecalculateDamage runs before the second spawn, so the new
		// scaling applies to it.
		GameSession.CurrentSave.CurrentCampaign = CampaignSave.eCampaigns.Campaign2;
		GameBalance.RecalculateDamage();
		int second = GameSession.SpawnEnemy(MonsterDatabase.MonsterId.HauntedMansion_Ghost).GetMaxHealth();
		// The third argument is a tolerance of 1 to absorb integer health rounding. For example,
		// if first is 40, second must land between 49 and 51.
		Assert.Equal(1.25 * first, second, 1.0);
	}

	/// <summary>A hero holding the item and an enemy whose element is set for the test.</summary>
	static EffectResult Strike(ItemActiveDatabase.eItemActiveClasses item, eElements enemyElement)
	{
		// A new party and prefabs are set up on each call, so every strike starts from fresh
		// characters.
		TestScene.NewParty();
		TestScene.Prefabs();
		CharacterHero hero = TestScene.SpawnParty()[0];
		// The element is written on the database entry rather than on a spawned enemy, so it must
		// be set before SpawnEnemy. The change remains on that entry afterwards.
		MonsterDatabase.GetMonster(MonsterDatabase.MonsterId.GoblinOutpost_Troll).Element = enemyElement;
		CharacterEnemy enemy = GameSession.SpawnEnemy(MonsterDatabase.MonsterId.GoblinOutpost_Troll);
		ItemActive weapon = Item.CreateActive(ItemFactory.CreateActiveItem(item));
		EffectResult result = weapon.GetBehaviour().Execute(hero, new List<Character> { enemy }).Results[0];
		// Health must drop by exactly the reported value, and the first result is the one for the
		// single enemy.
		Assert.Equal(enemy.GetMaxHealth() - result.Value, enemy.GetHealth());
		return result;
	}

	[Fact]
	public void DamageFollowsTheElementRelationAndIsAtLeastOne()
	{
		// Spell_SummonZombie is a phoenix spell in the shipped tables
		EffectResult neutral = Strike(ItemActiveDatabase.eItemActiveClasses.Spell_SummonZombie, eElements.Neutral);
		EffectResult strong = Strike(ItemActiveDatabase.eItemActiveClasses.Spell_SummonZombie, eElements.Griffon);
		EffectResult weak = Strike(ItemActiveDatabase.eItemActiveClasses.Spell_SummonZombie, eElements.Leviathan);
		EffectResult absorbed = Strike(ItemActiveDatabase.eItemActiveClasses.Spell_SummonZombie, eElements.Phoenix);

		Assert.Equal(eElementRelations.Neutral, neutral.Relation);
		Assert.Equal(eElementRelations.Strong, strong.Relation);
		// Strong is 1.5 times and weak is 0.5 times the neutral value, each passed through
		// Globals.RoundToInt. For example, a neutral 12 gives 18 strong and 6 weak.
		Assert.Equal(Globals.RoundToInt(1.5f * neutral.Value), strong.Value);
		Assert.Equal(eElementRelations.Weak, weak.Relation);
		Assert.Equal(Globals.RoundToInt(0.5f * neutral.Value), weak.Value);
		Assert.Equal(eElementRelations.Absorb, absorbed.Relation);
		// An absorbing enemy still takes 1, and Strike has already checked that this 1 came off
		// its health.
		Assert.Equal(1, absorbed.Value);
	}

	[Fact]
	public void EnemiesActInTurnAConfusedOneFirstAndAStunnedOneNot()
	{
		TestScene.NewParty();
		TestScene.Prefabs();
		// Three identical spear goblins are spawned, so the actor can be told apart only by its
		// position in the list.
		List<CharacterHero> heroes = new List<CharacterHero>(TestScene.SpawnParty());
		List<CharacterEnemy> enemies = new List<CharacterEnemy>();
		for (int i = 0; i < 3; i++)
			enemies.Add(GameSession.SpawnEnemy(MonsterDatabase.MonsterId.GoblinOutpost_SpearGob));
		EnemyTargetSelector selector = new EnemyTargetSelector();
		CharacterEnemy actor = null;
		CombatActionBase action = null;
		List<Character> targets = null;

		// The same selector instance is reused, so its turn order carries across calls. The ref
		// arguments are overwritten by each call.
		selector.SelectEnemyAction(heroes, enemies, ref actor, ref action, ref targets);
		Assert.Same(enemies[0], actor);
		// The first enemy's target is only the front hero.
		Assert.Equal(new List<Character> { heroes[0] }, targets);
		selector.SelectEnemyAction(heroes, enemies, ref actor, ref action, ref targets);
		Assert.Same(enemies[1], actor);

		// A confused enemy takes the next turn out of order, with no action chosen.
		enemies[0].ApplyStatusEffect(eStatusEffects.Confused);
		selector.SelectEnemyAction(heroes, enemies, ref actor, ref action, ref targets);
		Assert.Same(enemies[0], actor);
		Assert.Null(action);

		enemies[0].RemoveStatusEffect(eStatusEffects.Confused);
		// After the confusion is removed, the stunned third enemy gets its turn with neither an
		// action nor targets.
		enemies[2].ApplyStatusEffect(eStatusEffects.Stunned);
		selector.SelectEnemyAction(heroes, enemies, ref actor, ref action, ref targets);
		Assert.Same(enemies[2], actor);
		Assert.Null(action);
		Assert.Null(targets);
	}

	[Fact]
	public void StatusEffectsLandAgainstResistanceTickAndExpire()
	{
		TestScene.NewParty();
		TestScene.Prefabs();
		// A status listed on the monster's data makes a spawned troll resist that status. The
		// entry is added before spawning.
		MonsterDatabase.GetMonster(MonsterDatabase.MonsterId.GoblinOutpost_Troll).StatusEffects.Add(eStatusEffects.Poisoned);
		CharacterEnemy immune = GameSession.SpawnEnemy(MonsterDatabase.MonsterId.GoblinOutpost_Troll);
		CharacterEnemy target = GameSession.SpawnEnemy(MonsterDatabase.MonsterId.GoblinOutpost_SpearGob);
		AttackInfo bite = new AttackInfo("Bite");
		bite.Category = DamageCategory.SingleTarget;
		bite.MinDamage = 1;
		// The entry's second argument is 100, and the test expects the poison to land on the
		// target that does not resist it.
		bite.Effects.Add(new StatusEffectEntry(eStatusEffects.Poisoned, 100));

		// The attacker is a third troll. Results follow the order of the target list: immune
		// first, then target.
		EffectBatch batch = bite.GetHandler().Execute(GameSession.SpawnEnemy(MonsterDatabase.MonsterId.GoblinOutpost_Troll), new List<Character> { immune, target });
		// The resisting troll reports Poisoned as removed instead of granted.
		Assert.Contains(eStatusEffects.Poisoned, batch.Results[0].RemovedStatuses);
		Assert.False(immune.HasStatusEffect(eStatusEffects.Poisoned));
		Assert.Contains(eStatusEffects.Poisoned, batch.Results[1].GrantedStatuses);
		Assert.True(target.HasStatusEffect(eStatusEffects.Poisoned));

		// the first tick only starts the effect; the next ones poison harder each time
		StatusEffect poison = target.StatusEffects[0];
		Assert.Null(poison.Tick());
		int health = target.GetHealth();
		EffectResult first = poison.Tick();
		EffectResult second = poison.Tick();
		Assert.True(second.Value > first.Value);
		// Health falls by exactly the sum of the two damaging ticks.
		Assert.Equal(health - first.Value - second.Value, target.GetHealth());
		Assert.True(target.HasStatusEffect(eStatusEffects.Poisoned));
		// After three ticks the poison is still present; the fourth tick ends it.
		poison.Tick();
		Assert.False(target.HasStatusEffect(eStatusEffects.Poisoned));
	}

	/// <summary>
	/// This field is set by the replaced level loader, and BattleAtHand clears it so that each test
	/// sees only its own level request.
	/// </summary>
	static string NextLevel;

	/// <summary>A battle whose turn is the heroes'; the engine records the level asked for next.</summary>
	static BattleLogic BattleAtHand(System.Action before = null)
	{
		TestScene.InDungeon();
		// before runs after InDungeon but before the screen is built, so changes to the save reach
		// the heroes the battle loads.
		if (before != null)
			before();
		NextLevel = null;
		// Level changes are recorded here instead of being loaded, which lets tests assert on the
		// scene that would come next.
		UnityEngine.Engine.LevelLoader = level => NextLevel = level;
		BattleLogic battle = Battle();
		Assert.True(TestScene.RunUntil(() => battle.GetState() == BattleGUI.BattleState.SelectHand));
		return battle;
	}

	[Fact]
	public void APrayerAimedAtAWoundedHeroHealsIt()
	{
		// the first hero carries a prayer in his second hand
		BattleLogic battle = BattleAtHand(() => GameSession.CurrentSave.Heroes[0]._activeItems[1] = ItemFactory.CreateActiveItem(ItemActiveDatabase.eItemActiveClasses.Prayer_Mercy));
		CharacterHero hero = battle.Heroes[0];
		// Setting the hero's health to 1 leaves room to heal and lets the healed amount be read as
		// health minus 1.
		hero.SetHealth(1);

		battle.v_BattleGUI.EventSelectHand_1_2();
		// The prayer enables selector 0 and disables selector 3. The attack skill below reverses
		// this pair.
		Assert.True(battle.v_BattleGUI.v_Selectors[0].IsTriggerable());
		Assert.False(battle.v_BattleGUI.v_Selectors[3].IsTriggerable());
		battle.v_BattleGUI.EventTargetHero1();
		tk2dTextMesh number = hero.DamageFlash.v_TextDamageNumber;
		// The wait covers both the heal and the flash number appearing, since they need not land
		// on the same frame.
		Assert.True(TestScene.RunUntil(() => hero.GetHealth() > 1 && number.text != ""));
		Assert.Equal((hero.GetHealth() - 1).ToString(), number.text);
		// The heal number is shown in pure green.
		Assert.Equal(new UnityEngine.Color(0f, 1f, 0f), number.color);
	}

	[Fact]
	public void AnAttackSkillIsAimedAtTheEnemiesAndHurtsThem()
	{
		BattleLogic battle = BattleAtHand();
		CharacterEnemy target = battle.EnemySlots[0];
		int health = target.GetHealth();

		// Switching the hand mode makes hand 1_1 select the hero's first skill. The private
		// v_ItemSkill field is read through TestScene.Field.
		battle.v_BattleGUI.EventSwitchHandModeHero1();
		battle.v_BattleGUI.EventSelectHand_1_1();
		Assert.Same(battle.Heroes[0].skills[0], TestScene.Field(battle.v_BattleGUI, "v_ItemSkill"));
		Assert.False(battle.v_BattleGUI.v_Selectors[0].IsTriggerable());
		Assert.True(battle.v_BattleGUI.v_Selectors[3].IsTriggerable());
		battle.v_BattleGUI.EventTargetEnemy1();
		Assert.True(TestScene.RunUntil(() => target.GetHealth() < health));
	}

	[Fact]
	public void TheEnchantresssDispelIsAimedAtAHeroAndClearsHerPoison()
	{
		// the Enchantress leads the party
		BattleLogic battle = BattleAtHand(() => GameSession.CurrentSave.Heroes[0] = GameSession.BuildHero(GameSession.CreateHeroTemplate(HeroDatabase.eHeroesClasses.Enchantress)));
		CharacterHero hero = battle.Heroes[0];
		hero.ApplyStatusEffect(eStatusEffects.Poisoned);

		battle.v_BattleGUI.EventSwitchHandModeHero1();
		battle.v_BattleGUI.EventSelectHand_1_2();
		Assert.Equal(ItemActiveDatabase.eItemActiveClasses.Skill_Enchantress_2_Dispel, ((ItemActive)TestScene.Field(battle.v_BattleGUI, "v_ItemSkill")).GetItemActiveClass());
		Assert.True(battle.v_BattleGUI.v_Selectors[0].IsTriggerable());
		Assert.False(battle.v_BattleGUI.v_Selectors[3].IsTriggerable());
		battle.v_BattleGUI.EventTargetHero1();
		Assert.True(TestScene.RunUntil(() => !hero.HasStatusEffect(eStatusEffects.Poisoned)));
	}

	/// <summary>The front hero strikes the last living enemy down; returns once the loot shows.</summary>
	static void WinToTheLoot(BattleLogic battle)
	{
		// Two slots are set to zero and the first is left at 1. Since damage is at least one, a
		// single strike by the front hero ends the battle.
		battle.EnemySlots[1].SetHealth(0);
		battle.EnemySlots[2].SetHealth(0);
		battle.EnemySlots[0].SetHealth(1);

		battle.v_BattleGUI.EventSelectHand_1_1();
		battle.v_BattleGUI.EventTargetEnemy1();
		Assert.True(TestScene.RunUntil(() => battle.GetState() == BattleGUI.BattleState.Loot));
	}

	[Fact]
	public void WinningGivesLootAndAdvancesTheDungeonStep()
	{
		BattleLogic battle = BattleAtHand();
		int gold = GameSession.CurrentSave.GetGold();
		WinToTheLoot(battle);
		// Winning must raise the save's gold before the loot screen moves on.
		Assert.True(GameSession.CurrentSave.GetGold() > gold);

		// The wait allows up to 5000 for the next level after the loot. The dungeon step shows in
		// CurrentDifficulty becoming Difficulty.Head.
		Assert.True(TestScene.RunUntil(() => NextLevel != null, 5000));
		Assert.Equal("SceneInventory", NextLevel);
		Assert.Equal(Difficulty.Head, GameSession.CurrentSave.CurrentDifficulty);
	}

	[Fact]
	public void ABattleWonAndLeftDuringItsLootContinuesAtTheLoot()
	{
		BattleLogic battle = BattleAtHand();
		WinToTheLoot(battle);

		BattleLogic continued = null;
		// Loading a level is redirected to build a new battle, which stands in for leaving and
		// returning to the scene.
		UnityEngine.Engine.LevelLoader = level => continued = Battle();
		battle.ChangeScene(eScenes.eSceneBattle, true);
		Assert.True(TestScene.RunUntil(() => continued != null, 5000));
		// The recording loader is restored only after the continued battle exists. Until then, a
		// level request would build yet another battle.
		UnityEngine.Engine.LevelLoader = level => NextLevel = level;
		Assert.True(TestScene.RunUntil(() => continued.GetState() == BattleGUI.BattleState.Loot));
		Assert.True(TestScene.RunUntil(() => NextLevel != null, 5000));
		Assert.Equal("SceneInventory", NextLevel);
	}

	[Fact]
	public void LosingEndsTheRunInTheGraveyard()
	{
		BattleLogic battle = BattleAtHand();
		// Two heroes are dead and the front one has 1 health. The enemies' turn after this strike
		// is what ends the run.
		battle.Heroes[1].SetHealth(0);
		battle.Heroes[2].SetHealth(0);
		battle.Heroes[0].SetHealth(1);

		battle.v_BattleGUI.EventSelectHand_1_1();
		battle.v_BattleGUI.EventTargetEnemy1();
		Assert.True(TestScene.RunUntil(() => NextLevel != null, 5000));

		Assert.Equal("SceneGraveyard", NextLevel);
		// Losing clears the current save and its stats files.
		Assert.Null(GameSession.CurrentSave);
		Assert.False(SaveManager.HasStatsFiles());
		List<GameState> scores = null;
		SaveManager.LoadHighScores(ref scores);
		// Exactly one high score is left, at Tier.Low.
		Assert.Equal(CampaignSave.Tier.Low, Assert.Single(scores).Difficulty);
	}

	[Fact]
	public void BattleSavedMidwayContinuesWhereItStood()
	{
		BattleLogic battle = BattleAtHand();
		// A third-slot health, a burning status and a second-hero health are set as markers to
		// find again after the reload.
		battle.EnemySlots[2].SetHealth(3);
		battle.EnemySlots[1].ApplyStatusEffect(eStatusEffects.Burning);
		battle.Heroes[1].SetHealth(7);
		// Stats must be saved before the scene changes, and the file check confirms the write.
		SaveManager.SaveStats();
		Assert.True(SaveManager.HasStatsFiles());

		BattleLogic continued = null;
		UnityEngine.Engine.LevelLoader = level => continued = Battle();
		battle.ChangeScene(eScenes.eSceneBattle, true);
		Assert.True(TestScene.RunUntil(() => continued != null, 5000));

		Assert.Equal(3, continued.EnemySlots[2].GetHealth());
		Assert.True(continued.EnemySlots[1].HasStatusEffect(eStatusEffects.Burning));
		Assert.Equal(7, continued.Heroes[1].GetHealth());
		// The restored battle resumes at the heroes' turn.
		Assert.True(TestScene.RunUntil(() => continued.GetState() == BattleGUI.BattleState.SelectHand));
	}
}
