/*
 * Drives a skill item's charge counter. On creation it caches the child cooldown text and cover
 * sprite, draws them, and picks a combat behaviour by active class. OnActivate arms a refill, and
 * each later UpdateCharges call either refills to the skill's amount or spends one charge, then
 * redraws.
 */
using UnityEngine;
using System.Collections.Generic;
using Extensions;

using ActiveTypes = ItemActiveDatabase.eItemActiveClasses;

public class ItemActiveSkill : ItemActive
{	
    /// <summary>
    /// Same object as Data, cast once in CreateBehaviour so Charges can be read and written.
    /// </summary>
    private WeakActiveItem myData;
	
	private tk2dTextMesh costText;
	
	// Cover (middle of cooldown)
	private tk2dSprite coverSprite;
    /// <summary>
    /// Set by OnActivate and consumed by the next UpdateCharges, which then refills instead of
    /// spending.
    /// </summary>
    private bool initCover;

    #region Add components
	public static void Attach(GameObject itemGO, ActiveItem itemData)
	{
		itemGO.AddComponent<ItemActiveSkill>();
	}
    #endregion

    protected override void CreateBehaviour()
	{
        myData = (WeakActiveItem)Data;

        initCover = false;
				
		// Both lookups must come before RefreshDisplay, which toggles these objects.
		costText = transform.FindChild("Cooldown").gameObject.GetComponent<tk2dTextMesh>();
        coverSprite = transform.FindChild("Cover").gameObject.GetComponent<tk2dSprite>();
        RefreshDisplay();

        // Unlisted classes fall back to a plain combat action.
        switch (Data.ActiveClass)
        {
            case ActiveTypes.Skill_Alchemist_2_GreenPotion:
                Behaviour = new InflictRandomStatusAction(this);
                break;

            case ActiveTypes.Skill_Enchantress_2_Dispel:
                Behaviour = new InflictAllStatusAction(this);
                break;
            default:
                Behaviour = new ItemCombatAction(this);
                break;
        }
	}

    public void ResetState()
    {
        Data.value = GameBalance.SecondaryOutput;
    }

    public override List<StatusEffectEntry> GetModifiers()
    {
        return Data.GetSkillData().Effects2;
    }

    public override string GetDescription(bool specialInfo = false)
    {
        return Data.GetText(specialInfo);
    }

	public int GetCharges()
	{
        return myData.Charges;
	}

	public int GetMaxCharges()
	{
        return Data.GetSkillData().Amount;
	}

	/// <summary>
	/// Exact zero test; UpdateCharges never lowers Charges below zero.
	/// </summary>
	public bool IsDepleted()
	{
        return (GetCharges() == 0);  
	}

    #region ItemInterface
	public override void OnActivate()
    {
        initCover = true;
    }

    /// <summary>
    /// Example: after OnActivate with Amount 3, calls give 3, then 2, 1, 0, and later calls stay at
    /// 0.
    /// </summary>
    public void UpdateCharges(CharacterHero heroData)
    {
        if (initCover)
        {
            initCover = false;
            myData.Charges = GetMaxCharges();

			if (heroData.IsReady()) {
            	Initialize((Item2)heroData.AssignSkill(this));
			}
        }
        else if (myData.Charges > 0)
            myData.Charges--; 

        RefreshDisplay();  
    }
    #endregion

    #region Cover

    public void RefreshDisplay()
    {
		// Depleted hides counter and cover; otherwise Charges 2 shows the GetLetterIGrave letter
		// followed by "|2".
		if (IsDepleted())
        {
            costText.Deactivate();
            coverSprite.Deactivate();
        }
        else 
        {
            costText.Activate();
            coverSprite.Activate();  

            costText.text = AccentTable.GetLetterIGrave() + "|" + myData.Charges.ToString();
            costText.Commit(); 
        }
    }
	#endregion
}
