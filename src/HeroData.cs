/*
 * Describes one hero: class, race, gender, biography, base stats, starting items and text lines
 * for each situation.
 */
using System.Collections.Generic;

public class HeroData
{
    public HeroDatabase.eHeroesClasses HeroClass;

    public eGender Gender;

    public HeroDatabase.eRaces Race;
    
    public string Biography;

    public List<string> Notes;
    /// <summary>
    /// Has one slot per eHeroTexts value, indexed by that value's number; the constructor sets
    /// every slot to null.
    /// </summary>
    public List<List<string>> Sections;

    //stats
    public int BaseStat1;
    public int BaseStat2;
    public int BaseStat3;
    public int BaseStat4;
    public int BaseStat5;

    public ItemActiveDatabase.eItemActiveClasses ActiveItem;
    public ItemActiveDatabase.eItemActiveClasses SecondActiveItem;

    public ItemPassiveCatalog.eItemPassiveClasses BodyItem;
    public ItemPassiveCatalog.eItemPassiveClasses HeadItem;
    public ItemPassiveCatalog.eItemPassiveClasses TrinketItem;

    public HeroData(HeroDatabase.eHeroesClasses heroId, HeroDatabase.eRaces heroRace, eGender heroGender)
    {
        HeroClass = heroId;

        Gender = heroGender;

        Race = heroRace;

        Biography = string.Empty;
        Sections = new List<List<string>>();

        // Sizing the list up front lets HeroDatabase.Load assign sections by index in any order; a
        // slot that is never assigned stays null.
        for (int i = 0; i < (int)HeroDatabase.eHeroTexts.COUNT; i++)
        {
            Sections.Add(null);
        }
    }
}
