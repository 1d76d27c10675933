/*
 * Turns a passive item's data into an item on the grid. Initialize picks and stores a sprite
 * variant, then fills the indicator text with one symbol for each element or status the item
 * boosts. Bonuses come from one of two paths: unique items read them straight from their data,
 * while other items derive them from their primary and secondary dungeons. GetPrice adds up the
 * attribute, element and status getters into gold, so any change to those getters also changes
 * prices. Initialize must run first, because most members read passiveData.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemPassive : Item
{
   /// <summary>
   /// Set only by Initialize, and read by most getters without a null check, so it must be set
   /// before they are called.
   /// </summary>
   protected PassiveItem passiveData;

   #region [[ CREATION ]]
   public override void Initialize(Item2 data)
   {
      // Base fields //
      // ----------- //
      this.passiveItem = this;
      this.passiveData = data.passiveItem;

      string spriteName = "Passive_" + this.passiveData.PassiveClass.ToString();

      string spriteNameNeutral = System.String.Empty;

      // Get the indicator text //
      // ---------------------- //
      this.nameText = this.transform.FindChild("IndicatorIcons").GetComponent<tk2dTextMesh>();

      // Get the sprite //
      // -------------- //
      this.shadowSprites = new tk2dSprite[1];
      this.shadowSprites[0] = this.transform.FindChild("Sprite").GetComponent<tk2dSprite>();

      // Unique passives use one shared sprite without the numbered variation suffix.
      if (this.IsUnique())
      {
         spriteNameNeutral = spriteName; 
      }
      else
      {
         // Non-unique sprite names gain a variant number: a stored parameters[0] of 3 gives
         // Passive_<class>_3.
         spriteName += "_";

         // Determining a random icon //
         // ------------------------- //
         if (this.passiveData.parameters[0] < 0)
         {
            int count = this.shadowSprites[0].GetFrameCount(spriteName);
            this.passiveData.parameters[0] = RandomUtil.RandomIntInclusive(1, count);
         }

         spriteNameNeutral = spriteName + this.passiveData.parameters[0].ToString();
      }

      // Set the sprite //
      // -------------- //
      this.shadowSprites[0].spriteId = this.shadowSprites[0].GetSpriteIdByName(spriteNameNeutral);

      // Display element IDs //
      // ------------------- //
      this.nameText.text = System.String.Empty;

      // Collects one symbol for each boosted element or status. The Contains checks stop a symbol
      // from appearing twice when two values map to the same character.
      List<char> elementTexts = new List<char>();
      for (int i = 1; i < 5; i++)
      {
         // Availability factor of 0.0f means that the resistance will not be used/shown
         if (this.GetElementBonus((eElements)i) > 0.0f && !elementTexts.Contains(AccentTable.GetUpperAAccent((eElements)i)))
         {
            elementTexts.Add(AccentTable.GetUpperAAccent((eElements)i));
         }
      }
      for (int i = 0; i < 17; i++)
      {
         // Availability factor of 0.0f means that the resistance will not be used/shown
         if (this.GetStatusBonus((eStatusEffects)i) > 0.0f && !elementTexts.Contains(AccentTable.GetUpperIToThornAccent((eStatusEffects)i)))
         {
            elementTexts.Add(AccentTable.GetUpperIToThornAccent((eStatusEffects)i));
         }
      }

      for (int i = 0; i < elementTexts.Count; i++)
      {
         this.nameText.text += elementTexts[i];

         // Add line break //
         // -------------- //
         if (elementTexts.Count < i + 4)
         {
            this.nameText.text += "\n";
         }
      }

      // Commit applies all the appended text to the mesh in one step, after the loop.
      this.nameText.Commit();
   }

   public override Item2 GetData()
   {
      return this.passiveData;
   }

   public PassiveItem GetPassiveData()
   {
      return this.passiveData;
   }

   public override eItemTypes GetItemType()
   {
      return eItemTypes.Passive;
   }

   public eItemPassiveTypes GetPassiveType()
   {
      return this.passiveData.GetPassiveType();
   }
   #endregion

   #region [[ NAME ]]
   public override string GetName()
   {
      return GermanGrammar.JoinWithGenderEnding(string.Empty, this.passiveData.GetText(false));
   }

   public override string GetDescription(bool followsComma = false)
   {
      if (this.IsUnique())
      {
         return this.GetName();
      }

      // Reads as the primary dungeon name joined with the item text, then a space and the
      // secondary dungeon name; unique items return the name above instead.
      return GermanGrammar.JoinWithGenderEnding(this.passiveData.PrimaryDungeon.Name, this.passiveData.GetText(false)) + " " + this.passiveData.SecondaryDungeon.Name; 
   }

   public override bool IsUnique()
   {
      return this.passiveData.IsUnique();
   }

   public override bool IsUsable()
   {
      return false;
   }
   #endregion

   #region [[ DESCRIPTION ]]
   public override string GetFlavorText()
   {
      return this.passiveData.GetData().description;
   }

   public int GetBonusLow()
   {
      return this.BonusAttribute(passiveData.GetData().bonusAttribute);
   }

   public int GetBonusHigh()
   {
      return this.BonusAttribute(passiveData.GetData().negativeAttribute);
   }

   private int BonusAttribute(int inValue)
   {
      // With upgradeFactor 1.5 and inValue 4 a unique item gives 6; otherwise the primary
      // dungeon value multiplies it further.
      float value = passiveData.value * inValue;

      // Non-unique example: value 1.5, inValue 4 and primary Weight 2 give 12.
      if (!this.IsUnique())
      {
         value *= this.passiveData.PrimaryDungeon.Weight;
      }

      return Globals.RoundToInt(value);
   }

   public int GetAttributeBonus(eHeroAttributes atts)
   {
      int value = 0;

      if (this.IsUnique())
      {
         value = passiveData.GetData().GetAttributeBonus(atts);
      }
      else
      {
         // Add base attributes //
         // ------------------- //
         switch (atts)
         {
            case eHeroAttributes.LIF: { value = this.passiveData.PrimaryDungeon.Attack +
                                                this.passiveData.SecondaryDungeon.Attack; } 
                                                break;
            case eHeroAttributes.STR: { value = this.passiveData.PrimaryDungeon.Defense +
                                                this.passiveData.SecondaryDungeon.Defense; } 
                                                break;
            case eHeroAttributes.DEX: { value = this.passiveData.PrimaryDungeon.Health +
                                                this.passiveData.SecondaryDungeon.Health; }
                                                break;
            case eHeroAttributes.INT: { value = this.passiveData.PrimaryDungeon.Speed +
                                                this.passiveData.SecondaryDungeon.Speed; }
                                                break;
            case eHeroAttributes.FAI: { value = this.passiveData.PrimaryDungeon.Cost +
                                                this.passiveData.SecondaryDungeon.Cost; }
                                                break;
         }
      }

      // Both paths are scaled by passiveData.value and Item.SlotCount: a dungeon sum of 5 with
      // value 1.5 gives 7.5 times SlotCount, then rounded.
      return Globals.RoundToInt(this.passiveData.value * (value * Item.SlotCount));
   }

   public float GetElementBonus(eElements eElement)
   {
      // Neutral returns zero before either path is checked, so it never shows up as a bonus.
      if (eElement == eElements.Neutral)
      {
         return 0.0f;
      }

      float value = 0.0f;

      if (this.IsUnique())
      {
         value = this.passiveData.GetData().GetElementBonus(eElement);
      }
      else
      {
         // Add base attributes //
         // ------------------- //
         if (this.passiveData.PrimaryDungeon != null && this.passiveData.PrimaryDungeon.Element.Element == eElement)
         {
            value += this.passiveData.PrimaryDungeon.Element.Strength;
         }
         if (this.passiveData.SecondaryDungeon != null && this.passiveData.SecondaryDungeon.Element.Element == eElement)
         {
            value += this.passiveData.SecondaryDungeon.Element.Strength;
         }
      }

      return value;
   }

   public float GetStatusBonus(eStatusEffects eStatus)
   {
      if (eStatus == eStatusEffects.None)
      {
         return 0.0f;
      }

      float value = 0.0f;

      if (this.IsUnique())
      {
         value = this.passiveData.GetData().GetStatusBonus(eStatus);
      }
      else
      {
         // Add base attributes //
         // ------------------- //
         if (this.passiveData.PrimaryDungeon != null && this.passiveData.PrimaryDungeon.StatusEffect.Effect == eStatus)
         {
            value += this.passiveData.PrimaryDungeon.StatusEffect.Seconds;
         }
         if (this.passiveData.SecondaryDungeon != null && this.passiveData.SecondaryDungeon.StatusEffect.Effect == eStatus)
         {
            value += this.passiveData.SecondaryDungeon.StatusEffect.Seconds;
         }
      }

      return Globals.ClampUnit(value);
   }
   #endregion

   #region [[ GOLD BASE ]]
   public override int GetPrice()
   {
      float scalingLevel = GameBalance.Identity(this.passiveData.value);

      // Worked start: a low bonus of 6 and a high bonus of 2 give 240 gold.
      int gold = (this.GetBonusLow() + this.GetBonusHigh()) * 30;
      // Attribute points cost 35 gold each, and negative totals are only half deducted: a bonus of
      // -2 gives -70, which halves to -35.
      gold += CalculateGoldBaseRounding(this.GetAttributeBonus(eHeroAttributes.LIF) * 35);
      gold += CalculateGoldBaseRounding(this.GetAttributeBonus(eHeroAttributes.STR) * 35);
      gold += CalculateGoldBaseRounding(this.GetAttributeBonus(eHeroAttributes.DEX) * 35);
      gold += CalculateGoldBaseRounding(this.GetAttributeBonus(eHeroAttributes.INT) * 35);
      gold += CalculateGoldBaseRounding(this.GetAttributeBonus(eHeroAttributes.FAI) * 35);
      // Each element or status point is worth 100 times scalingLevel times 3 gold, so a bonus of
      // 0.5 at scalingLevel 1 adds 150.
      gold += Globals.RoundToInt(this.GetElementBonus(eElements.Griffon) * 100.0f * scalingLevel * 3);
      gold += Globals.RoundToInt(this.GetElementBonus(eElements.Leviathan) * 100.0f * scalingLevel * 3);
      gold += Globals.RoundToInt(this.GetElementBonus(eElements.Phoenix) * 100.0f * scalingLevel * 3);
      gold += Globals.RoundToInt(this.GetElementBonus(eElements.Wyrm) * 100.0f * scalingLevel * 3);
      // Loops over all 17 status values. None contributes nothing, because GetStatusBonus returns
      // 0 for it.
      for (int i = 0; i < 17; i++)
      {
         gold += Globals.RoundToInt(this.GetStatusBonus((eStatusEffects)i) * 100.0f * scalingLevel * 3);
      }

      // The two adjustments run in order, so a unique item of type None gets both multipliers.
      if (this.IsUnique())
      {
         gold = Globals.RoundToInt(GameBalance.UniquePriceFactor * gold);
      }
      if (this.passiveData.GetPassiveType() == eItemPassiveTypes.None)
      {
         gold = Globals.RoundToInt(0.4f * gold);
      }

      // Keeps the price between 1 and 999999, so an item whose bonuses add up to a negative total
      // still costs 1.
      return Globals.ClampInt(gold, 1, 999999);
   }

   private int CalculateGoldBaseRounding(int inValue)
   {
      // Halve negative values //
      // --------------------- //
      if (inValue < 0)
      {
         // Integer division truncates toward zero, so -35 becomes -17, not -18.
         inValue /= 2;
      }

      return inValue;
   }
   #endregion
}
