/*
 * Serves as the abstract base for item behaviours, and provides factories that spawn item prefabs
 * and bind them to their data. CreateActive picks a prefab and component by the identifier's
 * active type, then fetches the ItemActive and initializes it. CreatePassive does the same with
 * the passive prefab. CreateShadows then builds dark, offset copies of the listed sprites.
 */
using UnityEngine;
using Extensions;

public abstract class Item : MonoBehaviour {
	protected static readonly int SlotCount = 4;

	public static readonly float DefaultWidth = 32f;
	public static readonly float DefaultHeight = 16f;

	public enum eItemPossessionStates {
		OwnedByPlayer, JustBoughtFromShop, OwnedByShop
	}
	
	public ItemActive activeItem;
	public ItemPassive passiveItem;
	public ItemPotion potionItem;
	public tk2dSprite[] shadowSprites;
	public tk2dTextMesh nameText;

	/// <summary>
	/// Both factories call this right after spawning, passing the identifier cast to Item2.
	/// </summary>
	public abstract void Initialize(Item2 identifier);

	public abstract string GetName ();

	public abstract string GetDescription (bool shopInfo = false);

	public abstract string GetFlavorText();

	public abstract eItemTypes GetItemType ();

	public abstract Item2 GetData ();
	
	public abstract bool IsUnique ();
	
	public abstract bool IsUsable ();

	public abstract int GetPrice ();

	public static ItemActive CreateActive (ActiveItem identifier) {

		GameObject baseObj = null;
		GameObject itemActiveObj = null;

		// Skill uses its own prefab and ItemActiveSkill.Attach. Spell, Prayer and Unique add their
		// component to the generic active prefab, and any other type gets ItemActiveWeapon.
		switch (identifier.GetActiveType ()) {
			case eItemActiveTypes.Skill:
				baseObj = PrefabManager.pPrefabManagerGlobalInstance.v_Prefab_ItemActiveSkill;
				itemActiveObj = PrefabManager.SpawnAndAttach (baseObj);
				ItemActiveSkill.Attach (itemActiveObj, identifier);
				break;
			case eItemActiveTypes.Spell:
				baseObj = PrefabManager.pPrefabManagerGlobalInstance.v_Prefab_ItemActive;
				itemActiveObj = PrefabManager.SpawnAndAttach (baseObj);
				itemActiveObj.AddComponent<ItemActiveSpell> ();
				break;
			case eItemActiveTypes.Prayer:
				baseObj = PrefabManager.pPrefabManagerGlobalInstance.v_Prefab_ItemActive;
				itemActiveObj = PrefabManager.SpawnAndAttach (baseObj);
				itemActiveObj.AddComponent<ItemActivePrayer> ();
				break;
			case eItemActiveTypes.Unique:
				baseObj = PrefabManager.pPrefabManagerGlobalInstance.v_Prefab_ItemActive;
				itemActiveObj = PrefabManager.SpawnAndAttach (baseObj);
				itemActiveObj.AddComponent<ItemActiveUnique> ();
				break;
			default:
				baseObj = PrefabManager.pPrefabManagerGlobalInstance.v_Prefab_ItemActive;
				itemActiveObj = PrefabManager.SpawnAndAttach (baseObj);
				itemActiveObj.AddComponent<ItemActiveWeapon> ();
				break;
		}

		// Initialize is called once here for every case, after the switch has attached the
		// type-specific component.
		ItemActive itemActive = itemActiveObj.GetComponent<ItemActive> ();
		itemActive.Initialize ((Item2) identifier);

		return itemActive;
	}

	public static ItemPassive CreatePassive (PassiveItem identifier) {

		GameObject baseObj = PrefabManager.pPrefabManagerGlobalInstance.v_Prefab_ItemPassive;
		ItemPassive itemPassive = PrefabManager.SpawnAndAttach (baseObj).GetComponent<ItemPassive> ();
		itemPassive.Initialize ((Item2) identifier);

		return itemPassive;
	}

	/// <summary>
	/// Has an empty default body, so items that don't override it ignore highlighting.
	/// </summary>
	public virtual void SetHighlighted(bool desaturate) {}
	
	/// <summary>
	/// Clones each non-null entry of shadowSprites as a black, 70%-opaque child offset by (1, -1,
	/// 1) from its source. For weapons whose active item is a spell or prayer, only index 0 gets a
	/// shadow; for unique ones, only index 2. If both hold, no entry gets one.
	/// </summary>
	public void CreateShadows() {
	
		for (int i = 0; i < shadowSprites.Length; i++) {
			if(shadowSprites[i] == null) continue;
			
			// Short-circuiting means activeItem is only read when the item type is Active.
			if(GetItemType() == eItemTypes.Active && activeItem.IsSpellOrPrayer() && i!=0) continue;
			if(GetItemType() == eItemTypes.Active && activeItem.IsUnique() && i!=2) continue;
			
			// Spawns the clone at the origin with the source's rotation; the position is replaced
			// once it is parented.
			tk2dSprite spriteShadow = (tk2dSprite)Instantiate (shadowSprites[i], Globals.ZeroVector, shadowSprites[i].transform.rotation);
			spriteShadow.name = Shadow.AnimatedShadowName;
			GeneralExtensions.SetParent(spriteShadow, shadowSprites[i]);
			// Sets the offset relative to the source sprite, since the clone is now its child.
			GeneralExtensions.SetLocalPosition(spriteShadow, 1f, -1f, 1f);
			spriteShadow.color = new Color(0f,0f,0f, .7f);
		}
	}
}
