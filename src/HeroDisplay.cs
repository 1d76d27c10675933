/*
 * Fills a hero box with one CharacterHero's portrait, name, biography, level, health and
 * attributes. Each Show method first runs SetupCharacter, which stores the hero, activates the box
 * and caches its non-shadow labels. Refresh then writes the current values and relies on both the
 * stored hero and the cached labels. ShowHeroWithLabel also starts the health text animation.
 * ShowHeroWithSegments spawns five segmented gauges the first time and keeps them for later
 * heroes.
 */
using System.Collections.Generic;
using Extensions;
using UnityEngine;

/// <summary>
/// Basically puts hero stuff in hero boxes.
/// </summary>
public class HeroDisplay : MonoBehaviour
{
	public GameObject			v_Prefab_HeroAttributeGauge = null;
	public tk2dSprite			v_Portrait = null;
	public tk2dTextMesh			v_Name = null;
	public tk2dTextMesh			v_Class = null;
	public tk2dTextMesh			v_Level = null;
	public AnimatedNumberDisplay v_HP_Text = null;
	public GaugeBar				v_HP_Gauge = null;
	public tk2dTextMesh[]       v_Attributes = null;
	public tk2dTextMesh[]       v_AttributeFactors = null;

    private List<GaugeSegmented> m_AttributeSegments = null;
	private CharacterHero		m_Character_DoNotUse = null;
	private List<tk2dTextMesh>	m_Labels_DoNotUse = null;
    static readonly Color goodColor = new Color(1, 1, 1);
    static readonly Color badColor = new Color(1, 0, 0);
	private void SetupCharacter(CharacterHero newCharacter)
	{
		// If we're just refreshing, then skip
		if(m_Character_DoNotUse == newCharacter)
		{
			return;
		}

		this.Activate();

		m_Character_DoNotUse = newCharacter;

		// Gather all TextMeshes that aren't shadows. We'll set the color on these if we're dead.
		m_Labels_DoNotUse = new List<tk2dTextMesh>();
		// Shadow text meshes are left out so that Refresh tints only the visible labels by alive
		// state.
		var tm = base.GetComponentsInChildren<tk2dTextMesh>();
		for(int i = 0; i < tm.Length; i++)
		{
			if(tm[i].IsAShadow() == false)
			{
				m_Labels_DoNotUse.Add(tm[i]);
			}
		}
	}

	public void Clear()
	{
		m_Character_DoNotUse = null;
		this.Deactivate();
	}

	public void ShowHero(CharacterHero newCharacter)
	{
        SetupCharacter(newCharacter);
        Refresh();
	}

	public void ShowHeroWithLabel(CharacterHero newCharacter, string startingText)
	{
		SetupCharacter(newCharacter);
		// Starts the health animation from the given text with a " / max" suffix, aiming at
		// current health; Refresh then sets the same target and suffix again.
		v_HP_Text.BeginAnimation(startingText,
											" / " + m_Character_DoNotUse.GetMaxHealth().ToString(),
											 m_Character_DoNotUse.GetHealth());
        Refresh();
	}

	public void ShowHeroWithSegments(CharacterHero newCharacter)
	{
		SetupCharacter(newCharacter);
        CreateAttributeSegments();
        Refresh();
	}

	private void CreateAttributeSegments()
	{
        if(m_AttributeSegments != null)
        {
            return;
        }
        m_AttributeSegments = new List<GaugeSegmented>();
        // Five gauges, one per attribute index 0 to 4, are stacked 8 units apart: the first at y
        // 44 and the fifth at y 12.
        for(int i = 0; i < 5; i++)
        {
            m_AttributeSegments.Add(PrefabManager.SpawnAndAttach(v_Prefab_HeroAttributeGauge).GetComponent<GaugeSegmented>());
            m_AttributeSegments[i].SetParent(this);
            m_AttributeSegments[i].SetLocalPosition(31f, 44f - (8f * i), -6f);
        }
	}

	public void Refresh()
	{
		Hero heroData = m_Character_DoNotUse.GetHeroData();
		if(v_Portrait)
		{
			v_Portrait.spriteId = m_Character_DoNotUse.GetPortraitSpriteId();
		}
		if(v_Name)
		{
			// In battle the nickname goes through Globals.SetTruncatedText with 47; elsewhere it
			// is shown whole.
			if(ScreenBase.CurrentScene == eScenes.eSceneBattle)
			{
				Globals.SetTruncatedText(v_Name, heroData.GetNickname(), 47);
			}
			else
			{
				v_Name.SetText(heroData.GetNickname());
			}
		}
		if(v_Class)
		{
			v_Class.SetText(heroData.GetBiography());
		}
		if(v_Level)
		{
			v_Level.SetText("LVL: " + heroData.level.ToString());
		}
		if(v_HP_Text)
		{
			v_HP_Text.SetTarget(m_Character_DoNotUse.GetHealth());
			v_HP_Text.SetSuffix(" / " +  m_Character_DoNotUse.GetMaxHealth());
			// Labels are tinted only when v_HP_Text is set: white while alive, red when dead.
			Color goodOrBad = (m_Character_DoNotUse.IsAlive()) ? goodColor : badColor;
			for(int i = 0; i < m_Labels_DoNotUse.Count; i++)
			{
				m_Labels_DoNotUse[i].SetColor(goodOrBad);
			}
		}
		if(v_HP_Gauge)
		{
			if(v_HP_Text)
			{
				// With a health text present, the gauge follows that text's animated value every
				// frame. Otherwise it is set once from health over max health, for example 30 of
				// 120 gives 0.25.
				v_HP_Gauge.Bind(v_HP_Text, m_Character_DoNotUse.GetMaxHealth());
			}
			else
			{
				v_HP_Gauge.SetPercent((float)m_Character_DoNotUse.GetHealth() / (float)m_Character_DoNotUse.GetMaxHealth());
			}
		}
        for (int i = 0; i < v_Attributes.Length; i++)
        {
            if (v_Attributes[i] != null)
            {
                v_Attributes[i].SetText(m_Character_DoNotUse.GetBaseStat((eHeroAttributes)i).ToString());
            }
        }
        for (int i = 0; i < v_AttributeFactors.Length; i++)
        {
            if (v_AttributeFactors[i] != null)
            {
                // A ready hero shows "?" and empty segments instead of its base attributes.
                if (m_Character_DoNotUse.IsReady())
                {
                    v_AttributeFactors[i].SetText("?");
                }
                else
                {
                    v_AttributeFactors[i].SetText(m_Character_DoNotUse.GetBaseAttribute((eHeroAttributes)i).ToString());
                }
            }
            // m_AttributeSegments exists only after ShowHeroWithSegments; it shares the index of
            // v_AttributeFactors, whose length sets the loop count.
            if (m_AttributeSegments != null && m_AttributeSegments[i] != null)
            {
                if (m_Character_DoNotUse.IsReady())
                {
                    m_AttributeSegments[i].SetFilledSegments(0);
                }
                else
                {
                    m_AttributeSegments[i].SetFilledSegments(m_Character_DoNotUse.GetBaseAttribute((eHeroAttributes)i));
                }
            }
        }
	}
}
