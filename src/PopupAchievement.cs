/*
 * Shows achievement unlocks one at a time in the base popup, optionally followed by a second page
 * for a hero the achievement unlocks. Open(Achievement) fills the achievement container, and
 * setup_glitter restarts the sparkle animations, opens the popup and plays the unlock sound.
 * EventClose decides what comes next: the hero page when one is due and mClass still holds the
 * COUNT sentinel, or else it clears its state and asks AchievementManager for the next popup.
 */
using System.Collections.Generic;
using UnityEngine;
using Extensions;

public class PopupAchievement : Popup
{
    public tk2dTextMesh v_TextMesh_Title;

    public Animation2DRandom v_Glitter;

    public Container v_Container_Achievement;

    public Container v_Container_Hero;

    private Achievement mAchievement;

    private List<Animation2DRandom> mGlitterList;

    /// <summary>
    /// COUNT marks that the hero page has not yet been shown for the current achievement;
    /// show_hero_unlocked replaces it with the real class.
    /// </summary>
    private HeroDatabase.eHeroesClasses mClass = HeroDatabase.eHeroesClasses.COUNT;

    public void Open(Achievement aAchievement)
    {
        mAchievement = aAchievement;
        mClass = HeroDatabase.eHeroesClasses.COUNT;
        v_Container_Achievement.Activate();
        v_Container_Hero.Deactivate();

        v_TextMesh_Title.SetText(this.FormatValue(TextKey.Achievement_Popup_NewAchievement));
        v_Container_Achievement.GetSprite(0).SetSprite(mAchievement.GetAchievementKey());
        Shadow.GetOrAttach(ScreenBase.Current.v_PrefabManager.v_Prefab_Shadow, v_Container_Achievement.GetSprite(0));
        v_Container_Achievement.GetTextMesh(1).SetText(mAchievement.GetTitle());
        v_Container_Achievement.GetTextMesh(2).SetText(mAchievement.GetDescription());
        setup_glitter();
    }

    private void show_hero_unlocked()
    {
        mClass = mAchievement.GetUnlockedHero();
        v_Container_Achievement.Deactivate();
        v_Container_Hero.Activate();

        v_TextMesh_Title.SetText(this.FormatValue(TextKey.Achievement_Popup_NewHero));
        v_Container_Hero.GetComponentAt<Animation2D>(0).Refresh(true, CharacterHero.GetSpriteName(mClass, Character.eAnimationFrames.Idle1), true);
        v_Container_Hero.GetComponentAt<Animation2D>(0).Play();
        Shadow.GetOrAttach(ScreenBase.Current.v_PrefabManager.v_Prefab_Shadow, v_Container_Hero.GetSprite(0));
        v_Container_Hero.GetTextMesh(1).SetText(HeroDatabase.GetHero(mClass).Biography);
        v_Container_Hero.GetTextMesh(2).SetText(StringTable.RaceName(HeroDatabase.GetHero(mClass).Race));
        setup_glitter();
    }

    void setup_glitter()
    {
        //Setting up the glitter
        if (mGlitterList == null)
        {
            // Built on first use from v_Glitter plus nine clones under the same parent and at its
            // local position, ten animations in all, and reused by every later call.
            mGlitterList = new List<Animation2DRandom>();
            mGlitterList.Add(v_Glitter);
            for (int i = 0; i < 9; i++)
            {
                Animation2DRandom d = (Instantiate(v_Glitter.gameObject) as GameObject).GetComponent<Animation2DRandom>();
                d.transform.parent = v_Glitter.transform.parent;
                d.SetLocalPosition(v_Glitter.GetLocalPosition());
                mGlitterList.Add(d);
            }
        }
        foreach (Animation2DRandom a in mGlitterList)
        {
            a.ResetRandom();
            a.StartRandomDelay();
        }
        // Both the achievement page and the hero page go through the normal open slide from here.
        Open(false);
        ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.UnlockedPopup);
    }

    public override void EventClose()
    {
        foreach (Animation2DRandom a in mGlitterList)
        {
            a.ResetRandom();
        }

        Close(false);

        // The hero page reopens the popup right after Close, so an achievement that unlocks a hero
        // shows two pages before the next achievement.
        if (mClass == HeroDatabase.eHeroesClasses.COUNT && mAchievement.HasUnlockedHero())
        {
            show_hero_unlocked();
        }
        else
        {
            mAchievement = null;
            mClass = HeroDatabase.eHeroesClasses.COUNT;
            AchievementManager.ShowNextPopup();
        }
    }
}
