/// <summary>
/// Met only when the final battle can start and every hero in the current save has the race read at
/// construction.
/// </summary>
public class RaceCondition : Achievement
{
	private HeroDatabase.eRaces race;


	public RaceCondition(int id, EncryptedBinaryReader reader) : base(id, reader)
	{
		race = this.GetValue<HeroDatabase.eRaces>();
	}


	public override bool CheckNpcs()
	{
		if (GameSession.CanStartFinalBattle())
		{
			foreach (Hero hero in GameSession.CurrentSave.Heroes)
			{
				if (hero.GetData().Race != race)
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}
}
