using System.Collections.Generic;
public class DungeonInfo2 {
    #region Variables
    public int Id;
    public string Name;
    public List<DungeonRegistry.eDungeons> Dungeons;
    public List<string> Tags;
    public List<string> Rewards;
    public List<string> Encounters;
    public List<string> Events;
    public List<string> Hazards;
    public List<string> Notes;
    #endregion
    #region Constructors
    public DungeonInfo2(int index, string name, List<string> tags)
    {
        //Id given to the entry
        Id = index;
        //Name given to the entry
        Name = name;
        //Set the tags list
        Tags = tags;
        //For each tag in the list given
        foreach (string Act in Tags)
        {
            // The result is discarded, so this loop only has whatever side effect the call itself
            // has.
            ItemFactory.IsItemClassName(Act);
        }
    }
    #endregion
}
