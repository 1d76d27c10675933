/*
 * Shows a potion stack on the grid and lets a hero drink from it. Initialize picks the sprite by
 * size and shows the remaining charges, and TryConsume spends one charge to heal. The charge count
 * lives in the Potion data, so UpdateText has to run after each change for the indicator to match.
 */
using UnityEngine;

public class ItemPotion : Item
{
   #region [[ ENUMERATIONS ]]
   public enum PotionSize
   {
      Small,
      Big,
      COUNT
   };
   #endregion

   private Potion baseData;

   #region [[ CREATION ]]
   public override void Initialize(Item2 data)
   {
      // Base fields //
      // ----------- //
      this.potionItem = this;
      // The cast throws InvalidCastException when the data is not a Potion.
      this.baseData = (Potion)data;

      string spriteName = "Potion_";
      // Only Small and Big add a suffix; any other size, such as COUNT, leaves the name as
      // Potion_.
      switch (this.baseData.Size)
      {
         case PotionSize.Small: { spriteName += "Small"; }
            break;

         case PotionSize.Big: { spriteName += "Big"; }
            break;
      }

      // Get the indicator text //
      // ---------------------- //
      this.nameText = this.transform.FindChild("IndicatorCount").GetComponent<tk2dTextMesh>();


      // Get the sprite //
      // -------------- //
      this.shadowSprites = new tk2dSprite[1];
      this.shadowSprites[0] = this.transform.FindChild("Sprite").GetComponent<tk2dSprite>();
      this.shadowSprites[0].SetSprite(spriteName);

      // Runs last because it writes to nameText, which is found above.
      this.UpdateText();
   }

   public override Item2 GetData()
   {
      return this.baseData;
   }

   public override eItemTypes GetItemType()
   {
      return eItemTypes.Potion;
   }
   #endregion

   #region [[ NAME ]]
   public override string GetName()
   {
      return this.baseData.GetText(false); 
   }

   public override string GetDescription(bool followsComma = false)
   {
      return this.GetName();
   }

   public override bool IsUnique()
   {
      return this.baseData.IsUnique();
   }

   public override bool IsUsable()
   {
      return false;
   }
   #endregion

   #region [[ DESCRIPTION ]]
   public override string GetFlavorText()
   {
      return this.baseData.GetDescription();
   }

   public string GetSizeLabel()
   {
      return this.baseData.GetValues();
   }

   public override int GetPrice()
   {
      // Potions have no gold value in this class.
      return 0;
   }

   public int GetCharges()
   {
      return this.baseData.Quantity;
   }

   public PotionSize GetSize()
   {
      return this.baseData.Size;
   }

   private void UpdateText()
   {
      this.nameText.SetText(this.baseData.Quantity.ToString());
   }

   public bool TryConsume(CharacterHero drinkingHero)
   {
      // Nullchecking //
      // ------------ //
      if (drinkingHero == null ||
          !drinkingHero.IsAlive() || 
          drinkingHero.GetHealth() >= drinkingHero.MaxHealth ||
          this.baseData.Quantity <= 0)
      {
         return false;
      }
      this.baseData.Quantity--;

      GameSession.CurrentSave.PotionsUsed++;
      // Heals a share of max health: a percentage of 0.25 with 120 max health heals 30.
      drinkingHero.Heal(Globals.RoundToInt(this.baseData.GetPercentage() * drinkingHero.MaxHealth));
      SaveManager.SaveScores();
      AchievementManager.ProcessHeroStat();
      // Refreshes the indicator after the decrement so it shows the new charge count.
      this.UpdateText();

      return true;
   }
   #endregion
};
