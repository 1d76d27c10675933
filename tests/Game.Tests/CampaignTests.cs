using Xunit;

public class CampaignTests
{
	[Fact]
	public void NewCampaignStartsWithPotionsTrinketsAndQuestGivers()
	{
		TestGame.Start();
		GameSession.StartNewCampaign(CampaignSave.eCampaigns.Campaign1);

		CampaignSave save = GameSession.CurrentSave;
		Assert.Equal(2, save.Items.FindAll(i => i.itemType == eItemTypes.Potion).Count);
		Assert.Equal(3, save.Items.FindAll(i => i.passiveItem != null && i.passiveItem.GetPassiveType() == eItemPassiveTypes.Trinket).Count);
		Assert.Equal((int)NpcRegistry.NpcKind.COUNT, save.Enemies.Count);
		Assert.False(GameSession.HasValidParty());
	}

	[Fact]
	public void SpawnedHeroesCarryTheirStartingItems()
	{
		TestGame.Start();
		TestScene.Prefabs();
		TestScene.Party(HeroDatabase.eHeroesClasses.Alchemist, HeroDatabase.eHeroesClasses.Rogue, HeroDatabase.eHeroesClasses.Shapeshifter);

		CharacterHero[] heroes = TestScene.SpawnParty();

		Assert.Equal(3, heroes.Length);
		Assert.Equal(ItemActiveDatabase.eItemActiveClasses.Weapon_Sword, heroes[0].activeItems[0].GetItemActiveClass());
		Assert.Equal(2, heroes[0].skills.Length);
		Assert.True(heroes[2].GetMaxHealth() > 0);
		Assert.Equal(heroes[2].GetMaxHealth(), heroes[2].GetHealth());
	}
}
