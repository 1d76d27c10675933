/*
 * Holds one achievement's data and builds a zero-padded identifier from its Id and Key.
 */
using UnityEngine;
using System.Collections.Generic;

public class Achievement2
{
    public int Id;

    public string Key;

    public AchievementDatabase.eAchievementTypes AchievementType;

    public List<object> Requirements;

    public HeroDatabase.eHeroesClasses HeroClass;

    public string Name;

    public string Description;

    public Achievement2()
    {
        Requirements = new List<object>();
    }

    /// <summary>
    /// Pads Id to at least three digits: with Key "Boss", Id 7 gives "007_Boss", 42 gives
    /// "042_Boss" and 123 gives "123_Boss".
    /// </summary>
    public string FormatId()
    {
        string Text = string.Empty;

        if( Id < 10 )
        {
            Text += "0";
        }
        if( Id < 100 )
        {
            Text += "0";
        }
        Text = Text + Id.ToString() + "_" + Key;

        return Text;
    }
}
