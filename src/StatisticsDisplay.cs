/*
 * Fills the graveyard statistics panel from a GameState. Values go into two text columns built row
 * by row. One column gets an empty line wherever the other has an entry alone, so rows stay level.
 * The two status rows are written to their own meshes beside icons and leave blank lines in the
 * left column. Afterwards all four meshes get the same colour and shadow and are committed, and
 * then the status texts are padded against their icons.
 */
using UnityEngine;

public class StatisticsDisplay : MonoBehaviour
{
	public tk2dTextMesh v_TextMesh_Title;
	public tk2dTextMesh v_TextMesh_Left;
	public tk2dTextMesh v_TextMesh_Right;
	public tk2dTextMesh v_TextMesh_StatusInflicted_Icon;
	public tk2dTextMesh v_TextMesh_StatusInflicted_Text;
	public tk2dTextMesh v_TextMesh_StatusSuffered_Icon;
	public tk2dTextMesh v_TextMesh_StatusSuffered_Text;

	public Color v_Color = Color.white;
	public bool v_Shadow = true;

	public void ShowStatistics(GameState v_Stats)
	{
		v_TextMesh_Title.SetText(Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_Title, false));
		// Both columns are rebuilt from empty, so calling this again replaces the text rather than
		// appending to it.
		v_TextMesh_Left.text = string.Empty;
		v_TextMesh_Right.text = string.Empty;

		v_TextMesh_Left.text += Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_GoldLooted, v_Stats.Gold);
		v_TextMesh_Right.text += Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_ItemsBought, v_Stats.ItemsBought);

		v_TextMesh_Left.text += "\n" + Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_ItemsLooted, v_Stats.ItemsLooted);
		v_TextMesh_Right.text += "\n" + Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_UniquesLooted, v_Stats.UniquesLooted);

		v_TextMesh_Left.text += "\n" + Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_BattleCount, v_Stats.BattleCount);
		v_TextMesh_Left.text += "\n" + Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_TurnsTotal, v_Stats.TurnsTotal);
		// Row three of the right column stays empty because BattleCount and TurnsTotal both sit in
		// the left one. This puts TurnsAverage level with TurnsTotal on row four.
		v_TextMesh_Right.text += "\n"; // NEEDED to keep the same spacing between the two columns!
		v_TextMesh_Right.text += "\n" + Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_TurnsAverage, v_Stats.TurnsAverage);
		v_TextMesh_Left.text += "\n" + Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_TurnsMinimum, v_Stats.TurnsMinimum);
		v_TextMesh_Right.text += "\n" + Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_TurnsMaximum, v_Stats.TurnsMaximum);

		var s_Stat = Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_FavoriteItem, true);
		// A negative count means there is no favourite, and a dash is shown. A count of zero still
		// prints the item with a count of 0.
		if (v_Stats.FavoriteItemCount >= 0)
		{
			var v_Item = v_Stats.FavoriteItem;
			// Prayers and spells are shown with their display name, and other items with their
			// active name.
			if (ItemActiveDatabase.GetActiveType(v_Item) == eItemActiveTypes.Prayer || ItemActiveDatabase.GetActiveType(v_Item) == eItemActiveTypes.Spell)
				s_Stat += ItemActiveDatabase.GetDisplayName(v_Item);
			else s_Stat += ItemActiveDatabase.GetActiveName(v_Item);

			s_Stat += " (" + Globals.GetLocaleNumber(v_Stats.FavoriteItemCount) + " " +
			          Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_TimesCount, false) + ") ";
		}
		else
		{
			s_Stat += "-";
		}

		v_TextMesh_Left.text += "\n" + s_Stat;

		s_Stat = Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_FavoriteSkill, true);
		if (v_Stats.FavoriteSkillCount >= 0)
			s_Stat += ItemActiveDatabase.GetActiveName(v_Stats.FavoriteSkill) + " (" + Globals.GetLocaleNumber(v_Stats.FavoriteSkillCount) + " " +
			          Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_TimesCount, false) + ") ";
		else s_Stat += "-";

		v_TextMesh_Left.text += "\n" + s_Stat;

		s_Stat = Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_StatusInflicted, true);
		if (v_Stats.StatusInflictedCount >= 0)
			s_Stat += AccentTable.GetUpperIToThornAccent(v_Stats.StatusInflicted) + " " +
			          StatusEffectRegistry.GetStatusEffectName(v_Stats.StatusInflicted) + " (" +
			          Globals.GetLocaleNumber(v_Stats.StatusInflictedCount) + " " +
			          Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_TimesCount, false) + ") ";
		else s_Stat += "-";

		v_TextMesh_StatusInflicted_Text.text = s_Stat;

		// Row eight of the left column is left blank while the inflicted status goes to its own
		// mesh. Row nine below does the same for the suffered status.
		v_TextMesh_Left.text += "\n";
		s_Stat = Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_StatusSuffered, true);
		if (v_Stats.StatusSufferedCount >= 0)
			s_Stat += AccentTable.GetUpperIToThornAccent(v_Stats.StatusSuffered) + " " +
			          StatusEffectRegistry.GetStatusEffectName(v_Stats.StatusSuffered) + " (" +
			          Globals.GetLocaleNumber(v_Stats.StatusSufferedCount) + " " +
			          Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_TimesCount, false) + ") ";
		else s_Stat += "-";

		v_TextMesh_StatusSuffered_Text.text = s_Stat;

		v_TextMesh_Left.text += "\n";
		v_TextMesh_Left.text += "\n" + Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_Revives, v_Stats.Revives);

		// Four empty rows skip rows six to nine, which the left column fills with the favourites
		// and status rows. This makes PotionsUsed line up with Revives on row ten.
		v_TextMesh_Right.text += "\n\n\n\n";
		v_TextMesh_Right.text += "\n" + Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_PotionsUsed, v_Stats.PotionsUsed);
		v_TextMesh_Left.text += "\n" + Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_Drinks, v_Stats.Drinks);
		v_TextMesh_Left.text += "\n" + Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_TreasuresSucceeded,
			v_Stats.TreasuresSucceeded);
		// The extra blank line puts TreasuresFailed level with TreasuresSucceeded on row twelve,
		// after Drinks takes row eleven alone on the left.
		v_TextMesh_Right.text += "\n" + "\n" + Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_TreasuresFailed,
			v_Stats.TreasuresFailed);
		v_TextMesh_Left.text += "\n" + Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_TreasuresDestroyed,
			v_Stats.TreasuresDestroyed);
		v_TextMesh_Right.text += "\n" + Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_TreasuresIgnored,
			v_Stats.TreasuresIgnored);

		v_TextMesh_Left.color = v_Color;
		// With shadow on, the mode is SHADOW_MODE_XY, and with it off the shadow is removed.
		// Commit then applies the new text, colour and shadow.
		v_TextMesh_Left._shadowMode = v_Shadow ? SHADOW_MODE.SHADOW_MODE_XY : SHADOW_MODE.SHADOW_MODE_NONE;
		v_TextMesh_Left.Commit();

		v_TextMesh_Right.color = v_Color;
		v_TextMesh_Right._shadowMode = v_Shadow ? SHADOW_MODE.SHADOW_MODE_XY : SHADOW_MODE.SHADOW_MODE_NONE;
		v_TextMesh_Right.Commit();

		v_TextMesh_StatusInflicted_Text.color = v_Color;
		v_TextMesh_StatusInflicted_Text._shadowMode = v_Shadow
			? SHADOW_MODE.SHADOW_MODE_XY
			: SHADOW_MODE.SHADOW_MODE_NONE;
		v_TextMesh_StatusInflicted_Text.Commit();

		v_TextMesh_StatusSuffered_Text.color = v_Color;
		v_TextMesh_StatusSuffered_Text._shadowMode = v_Shadow
			? SHADOW_MODE.SHADOW_MODE_XY
			: SHADOW_MODE.SHADOW_MODE_NONE;
		v_TextMesh_StatusSuffered_Text.Commit();

		// The padding runs last, after both status texts have been committed.
		AccentTable.ApplyAccentPadding(v_TextMesh_StatusInflicted_Text, v_TextMesh_StatusInflicted_Icon);
		AccentTable.ApplyAccentPadding(v_TextMesh_StatusSuffered_Text, v_TextMesh_StatusSuffered_Icon);
	}
}
