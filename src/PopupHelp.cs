/*
 * Rebuilds the help popup's reference texts each time it opens, then hands over to the base
 * popup's Open. Status effects are written into five parallel multi-line text meshes with one row
 * per effect, so icons, tick counts, names and descriptions line up row by row. The attribute,
 * derived-stat and item sections take localized strings from FormatValue and let AccentTable pad
 * each text against its matching icon mesh.
 */
using System.Collections.Generic;
using Extensions;

public class PopupHelp : Popup
{
    /// <summary>
    /// The five status-effect meshes are filled in lockstep and must end up with the same number of
    /// lines.
    /// </summary>
    public tk2dTextMesh v_TextMesh_StatusEffects_TicksIcons;
    public tk2dTextMesh v_TextMesh_StatusEffects_TicksTexts;

    public tk2dTextMesh v_TextMesh_StatusEffects_StatusIcons;
    public tk2dTextMesh v_TextMesh_StatusEffects_StatusTexts;
    public tk2dTextMesh v_TextMesh_StatusEffects_Texts;

    /// <summary>
    /// Paired by index with v_TextMeshs_AttributesTexts; Open reads one icon per text, so this
    /// array needs at least as many entries.
    /// </summary>
    public tk2dTextMesh[] v_TextMeshs_AttributesIcons;
    public tk2dTextMesh[] v_TextMeshs_AttributesTexts;

    public tk2dTextMesh v_TextMesh_Derived;

    public tk2dTextMesh v_TextMesh_Items_InflictIcon;
    public tk2dTextMesh v_TextMesh_Items_InflictText;

    public tk2dTextMesh v_TextMesh_Items_DamageIcons;
    public tk2dTextMesh v_TextMesh_Items_DamageTexts;

    public tk2dTextMesh v_TextMesh_Items_StatusIcons;
    public tk2dTextMesh v_TextMesh_Items_StatusTexts;

    public override void Open()
    {
        #region v_TextMesh_StatusEffects

        // Cleared first because the loop below only appends and Open can run many times.
        v_TextMesh_StatusEffects_TicksIcons.text = string.Empty;
        v_TextMesh_StatusEffects_TicksTexts.text = string.Empty;
        v_TextMesh_StatusEffects_StatusIcons.text = string.Empty;
        v_TextMesh_StatusEffects_StatusTexts.text = string.Empty;
        v_TextMesh_StatusEffects_Texts.text = string.Empty;

        // Hand-ordered groups; each COUNT entry is a separator that becomes a blank row in every
        // column.
        List<eStatusEffects> infosStatus = new List<eStatusEffects>();
        infosStatus.Add(eStatusEffects.Burning);
        infosStatus.Add(eStatusEffects.Poisoned);
        infosStatus.Add(eStatusEffects.Bleeding);
        infosStatus.Add(eStatusEffects.Infested);
        infosStatus.Add(eStatusEffects.COUNT);
        infosStatus.Add(eStatusEffects.Hard);
        infosStatus.Add(eStatusEffects.Soft);
        infosStatus.Add(eStatusEffects.Witty);
        infosStatus.Add(eStatusEffects.Dull);
        infosStatus.Add(eStatusEffects.COUNT);
        infosStatus.Add(eStatusEffects.Blessed);
        infosStatus.Add(eStatusEffects.Sick);
        infosStatus.Add(eStatusEffects.Frenzied);
        infosStatus.Add(eStatusEffects.COUNT);
        infosStatus.Add(eStatusEffects.Concealed);
        infosStatus.Add(eStatusEffects.Cursed);
        infosStatus.Add(eStatusEffects.COUNT);
        infosStatus.Add(eStatusEffects.Stunned);
        infosStatus.Add(eStatusEffects.Confused);
        infosStatus.Add(eStatusEffects.Barreled);
        // Any value from 1 to 16 that is not already listed is appended after the groups, so
        // effects left out of the hand-written order still get a row, and Contains keeps each
        // effect to one row.
        for (int i = 1; i < 17; i++)
        {
            if (!infosStatus.Contains((eStatusEffects)i))
            {
                infosStatus.Add((eStatusEffects)i);
            }
        }
        for (int i = 0; i < infosStatus.Count; i++)
        {
            eStatusEffects s = infosStatus[i];
            if (s == eStatusEffects.COUNT)
            {
                v_TextMesh_StatusEffects_TicksIcons.text += "\n";
                v_TextMesh_StatusEffects_TicksTexts.text += "\n";
                v_TextMesh_StatusEffects_StatusIcons.text += "\n";
                v_TextMesh_StatusEffects_StatusTexts.text += "\n";
                v_TextMesh_StatusEffects_Texts.text += "\n";
                continue;
            }

            StatusEffectData ss = StatusEffectRegistry.GetStatusEffect(s);
            int aTicks = ss.Level;
            // Only effects whose Level is above zero get a tick icon and number, but every row
            // still ends with a newline in both tick columns so the rows stay aligned.
            if (aTicks > 0)
            {
                v_TextMesh_StatusEffects_TicksIcons.text += AccentTable.GetLetterIGrave();
                v_TextMesh_StatusEffects_TicksTexts.text += aTicks.ToString();
            }
            v_TextMesh_StatusEffects_TicksIcons.text += "\n";
            v_TextMesh_StatusEffects_TicksTexts.text += "\n";
            v_TextMesh_StatusEffects_StatusIcons.text += AccentTable.GetUpperIToThornAccent(s) + "\n";
            v_TextMesh_StatusEffects_StatusTexts.text += ss.Name + "\n";
            v_TextMesh_StatusEffects_Texts.text += ":|" + ss.Description + "\n";
        }
        // The texts were built by assigning text directly, so each mesh is committed once here
        // after all rows are in place.
        v_TextMesh_StatusEffects_TicksIcons.Commit();
        v_TextMesh_StatusEffects_TicksTexts.Commit();
        v_TextMesh_StatusEffects_StatusIcons.Commit();
        v_TextMesh_StatusEffects_StatusTexts.Commit();
        v_TextMesh_StatusEffects_Texts.Commit();

        #endregion

        #region Attributes
        v_TextMeshs_AttributesTexts[0].SetText(this.FormatValue(TextKey.GUI_HL_T_Heroes_AttributesLIF));
        v_TextMeshs_AttributesTexts[1].SetText(this.FormatValue(TextKey.GUI_HL_T_Heroes_AttributesSTR));
        v_TextMeshs_AttributesTexts[2].SetText(this.FormatValue(TextKey.GUI_HL_T_Heroes_AttributesDEX));
        v_TextMeshs_AttributesTexts[3].SetText(this.FormatValue(TextKey.GUI_HL_T_Heroes_AttributesINT));
        v_TextMeshs_AttributesTexts[4].SetText(this.FormatValue(TextKey.GUI_HL_T_Heroes_AttributesFAI));

        // Only texts 0 to 4 are set above, but the loop pads every entry in the texts array, so
        // any extra entries keep their existing text.
        for (int i = 0; i < v_TextMeshs_AttributesTexts.Length; i++)
        {
            AccentTable.ApplyAccentPadding(v_TextMeshs_AttributesTexts[i], v_TextMeshs_AttributesIcons[i]);
        }
        #endregion

        #region Derived

        // Six derived-stat labels, one per line.
        v_TextMesh_Derived.SetText(this.FormatValue(TextKey.GUI_HL_T_Heroes_DerivedPWR) + "\n" + this.FormatValue(TextKey.GUI_HL_T_Heroes_DerivedACC) + "\n" +
                                   this.FormatValue(TextKey.GUI_HL_T_Heroes_DerivedMAG) + "\n" + this.FormatValue(TextKey.GUI_HL_T_Heroes_DerivedSPR) + "\n" +
                                   this.FormatValue(TextKey.GUI_HL_T_Heroes_DerivedDefPhy) + "\n" + this.FormatValue(TextKey.GUI_HL_T_Heroes_DerivedDefMag));
        #endregion

        #region Items

        // Four damage strings joined with single spaces into one text.
        v_TextMesh_Items_DamageTexts.SetText(this.FormatValue(TextKey.GUI_HL_T_Items_DamageText1) + " " + this.FormatValue(TextKey.GUI_HL_T_Items_DamageText2) + " " + this.FormatValue(TextKey.GUI_HL_T_Items_DamageText3) + " " + this.FormatValue(TextKey.GUI_HL_T_Items_DamageText4));
        AccentTable.ApplyAccentPadding(v_TextMesh_Items_DamageTexts, v_TextMesh_Items_DamageIcons);

        v_TextMesh_Items_InflictText.SetText(this.FormatValue(TextKey.GUI_HL_T_Item_StatusEffects));
        AccentTable.ApplyAccentPadding(v_TextMesh_Items_InflictText, v_TextMesh_Items_InflictIcon);

        v_TextMesh_Items_StatusTexts.SetText(this.FormatValue(TextKey.GUI_HL_T_Items_StatusEffectsText));
        AccentTable.ApplyAccentPadding(v_TextMesh_Items_StatusTexts, v_TextMesh_Items_StatusIcons);

        #endregion

        // Runs after all texts are filled; it opens with the normal slide and records the previous
        // focus.
        base.Open();
    }
}
