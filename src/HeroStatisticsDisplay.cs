/*
 * Fills a graveyard card for one dead hero. The portrait, name, race and class text come from the
 * hero's HeroDatabase entry, and a multi-line statistics block is built from the DeadHeroData
 * counters. The statistics text is cleared, rebuilt by appending lines, given the inspector color
 * and shadow setting, and then committed once.
 */
using UnityEngine;

public class HeroStatisticsDisplay : MonoBehaviour
{
    public tk2dSprite v_Sprite;
    public tk2dTextMesh v_TextMesh_Name;
    public tk2dTextMesh v_TextMesh_Race;
    public tk2dTextMesh v_TextMesh_Class;
    public tk2dTextMesh v_TextMesh_Statistics;
    public Color v_Color;
    public bool v_Shadow;

    #region Private Variables
    /// <summary>
    /// Length limit passed to Globals.TruncateWithEllipsis for the dungeon and cause lines.
    /// </summary>
    private readonly int kCharacterPerLineLimit = 80;
    #endregion

    public void ShowHeroStatistics(DeadHeroData pDeadHeroData)
    {
        HeroData lHeroData = HeroDatabase.GetHero(pDeadHeroData.Class);
        
        v_Sprite.SetSprite(CharacterHero.GetSpriteName(lHeroData.HeroClass, Character.eAnimationFrames.Portrait));

        // A stored name comes first, and a null Name also takes this branch because only the empty
        // string is excluded. Otherwise Shapeshifters use their class attribute and every other
        // class looks up Notes by HeroId.
        if (pDeadHeroData.Name != string.Empty)
        {
            v_TextMesh_Name.SetText(pDeadHeroData.Name);
        }
        else if (lHeroData.HeroClass == HeroDatabase.eHeroesClasses.Shapeshifter)
        {
            v_TextMesh_Name.SetText(Hero.GetClassAttribute(pDeadHeroData.HeroId));
        }
        else
        {
            v_TextMesh_Name.SetText(lHeroData.Notes[pDeadHeroData.HeroId]);
        }
        
        v_TextMesh_Race.SetText(StringTable.RaceName(lHeroData.Race));
        v_TextMesh_Class.SetText(lHeroData.Biography);

        // Every following line appends to this same text, so it must be cleared first or a reused
        // card would keep the previous hero's lines.
        v_TextMesh_Statistics.text = string.Empty;
        v_TextMesh_Statistics.text += Graveyard.GetLocalizedText(TextKey.Graveyard_Hero_Level, pDeadHeroData.Level);
        v_TextMesh_Statistics.text += "\n" + Graveyard.GetLocalizedText(TextKey.Graveyard_Hero_DamageReceived, pDeadHeroData.DamageTaken);
        v_TextMesh_Statistics.text += "\n" + Graveyard.GetLocalizedText(TextKey.Graveyard_Hero_DamageDealt, pDeadHeroData.Damage);
        v_TextMesh_Statistics.text += "\n" + Graveyard.GetLocalizedText(TextKey.Graveyard_Hero_HealDealt, pDeadHeroData.Healing);
        v_TextMesh_Statistics.text += "\n" + Graveyard.GetLocalizedText(TextKey.Graveyard_Hero_Kills, pDeadHeroData.Kills);
        v_TextMesh_Statistics.text += "\n" + Graveyard.GetLocalizedText(TextKey.Graveyard_Hero_SkillsUsed, pDeadHeroData.SkillsUsed);
        v_TextMesh_Statistics.text += "\n" + Graveyard.GetLocalizedText(TextKey.Graveyard_Hero_DeathCount, pDeadHeroData.Deaths);
        // The last three lines each begin with "<", and any missing value shows " -" after it.
        v_TextMesh_Statistics.text += "\n<";

        if (pDeadHeroData.KnockoutBattle > 0)
        {
            // Example: KnockoutBattle 3 appends the localized label, a space and "3". Zero or a
            // negative value shows " -".
            v_TextMesh_Statistics.text += Graveyard.GetLocalizedText(TextKey.Graveyard_Hero_KilledInBattle, false) + " " + pDeadHeroData.KnockoutBattle;
        }
        else
        {
            v_TextMesh_Statistics.text += " -";
        }

        string lDungeonString = "<";
        
        if ((int)pDeadHeroData.Dungeon < 14)
        {
            lDungeonString += DungeonRegistry.GetDungeonName(pDeadHeroData.Dungeon);
        }
        else
        {
            lDungeonString += " -";
        }

        v_TextMesh_Statistics.text += "\n" + Globals.TruncateWithEllipsis(v_TextMesh_Statistics, lDungeonString, kCharacterPerLineLimit);

        string lCreatureString = "<";
        
        // Cause wins when it is between 1 and 136 inclusive. Otherwise a Status between 1 and 16
        // is used, and CampaignSave.DefaultStatus shows the treasure text instead of a status
        // effect name.
        if ((int)pDeadHeroData.Cause > 0 && (int)pDeadHeroData.Cause < 137)
        {
            lCreatureString += MonsterDatabase.GetMonster(pDeadHeroData.Cause).GetName();
        }
        else if ((int)pDeadHeroData.Status > 0 && (int)pDeadHeroData.Status < 17)
        {
            if (pDeadHeroData.Status == CampaignSave.DefaultStatus)
            {
                lCreatureString += Extensions.GeneralExtensions.FormatValue(this, TextKey.Graveyard_Hero_KilledByTreasure);
            }
            else
            {
                lCreatureString += StatusEffectRegistry.GetStatusEffectName(pDeadHeroData.Status);
            }
        }
        else
        {
            lCreatureString += " -";
        }
        
        v_TextMesh_Statistics.text += "\n" + Globals.TruncateWithEllipsis(v_TextMesh_Statistics, lCreatureString, kCharacterPerLineLimit);
        v_TextMesh_Statistics.color = v_Color;
        // Commit comes last so that the rebuilt text, the color and the shadow mode are applied
        // together.
        v_TextMesh_Statistics._shadowMode = v_Shadow ? tk2dTextMesh.ShadowMode.BOTTOM_RIGHT : tk2dTextMesh.ShadowMode.NONE;
        v_TextMesh_Statistics.Commit();
	}
}
