/*
 * Base controller for each scene's screen. Start loads game data, localizes GUI text, sets up
 * audio and the fader, and can restore a saved session before calling the subclass's BuildScreen
 * and OnScreenReady. Update runs a two-state machine: while Idle it calls UpdateScreen and treats
 * Escape as back; after ChangeScene it waits for the fade to finish, then loads the next scene.
 * Static fields carry the keep-logic flag, fade color and scene identity across scene loads,
 * because each scene gets a new instance. Helpers wire hero and item buttons to OnItemButtonDown
 * and keep the item list and hero slots in step with the save.
 */
using System.Collections.Generic;
using Extensions;
using UnityEngine;
public abstract class ScreenBase : MonoBehaviour
{
    /// <summary>
    /// Idle runs the screen each frame; FadingOut only waits for the fader before loading
    /// mNextScene.
    /// </summary>
    private enum ScreenState { Idle, FadingOut };
    public static readonly float DefaultFadeTime = 3f;
    public PrefabManager v_PrefabManager;
    public PopupHelp v_Popup_Help;
    public PopupPause v_Popup_Pause;
    public Popup v_Popup_QuestLog;
    public PopupAchievement v_Popup_Achievement;
    public Material v_Mat_HeroGhost;
    public Transform v_SkyTiled;
    /// <summary>
    /// Static so the color chosen in ChangeScene reaches the next scene's Start, which fades out
    /// with the same color.
    /// </summary>
    private static Fading.eFadingColors mNextFaderColor;
    public static AudioControl AudioControlInstance;
    public static ScreenBase Current;
    /// <summary>
    /// Set by ChangeScene and read by the next scene's Start; static so it survives the scene load,
    /// and cleared at the end of Start.
    /// </summary>
    private static bool mKeepLogic;
    public static bool IsTransitionBlocked;
    protected Fading Fader;
    private eScenes mNextScene;
    private ScreenState mState = ScreenState.Idle;
    private Camera mCameraMain;
    private List<Material> mHeroMaterials;
    static public eScenes CurrentScene = eScenes.COUNT;
    static public eScenes LastLoadedScene = eScenes.COUNT;
    /// <summary>
    /// The heroes in this screen
    /// </summary>
    public CharacterHero[] Heroes;
    /// <summary>
    /// Holds the save reader only during Start, from SaveManager.LoadAll until after BuildScreen;
    /// it is null at every other time.
    /// </summary>
    protected EncryptedBinaryReader PendingRequest = null;
    public List<Item> Items;
    private bool mEscWasPressed = false;
    public ControllerCursorNavigator InputController;
    /// <summary>
    /// Runs on every new screen: makes this instance Current, caps the frame rate at 60 and clears
    /// the popups left open by the previous scene.
    /// </summary>
    private void Awake()
    {
        Application.targetFrameRate = 60;

        Current = this;
        SaveManager.Initialize();
        PrefabManager.pPrefabManagerGlobalInstance = v_PrefabManager;
        Popup.ClearOpenPopups();
    }
    private void Start()
    {

        Awake();

        SceneInitializer lSceneInitializer = GetComponent<SceneInitializer>();
        lSceneInitializer.ShowLoadScreen();

        if (Application.isEditor)
        {
            SaveManager.LoadSettings();
            SaveManager.WriteSettings();
        }

        GameDataLoader.LoadAll();
        SetTextScaleInMesh();

        OverlandDeco.AnimationNames = null;
        if (Application.isEditor && !AchievementManager.AreListsInitialized())
        {
            SaveManager.LoadProgress();
        }

        // The name is parsed only while CurrentScene still equals eScenes.COUNT, its initial
        // value. For example, "Levels/SceneTown.unity" loses its path and extension and becomes
        // "eSceneTown".
        if (CurrentScene == eScenes.COUNT)
        {
            string lCurrentSceneName = Application.loadedLevelName;
            lCurrentSceneName = lCurrentSceneName.Substring(lCurrentSceneName.LastIndexOf('/') + 1);

            lCurrentSceneName = "e" + lCurrentSceneName.Split('.')[0];


            CurrentScene = Globals.ParseEnum<eScenes>(lCurrentSceneName);
			// Compares the name against the first 13 enum values and keeps the first exact match,
			// which overrides the ParseEnum result.
			for (int i = 0; i < 13; ++i) {
				if(lCurrentSceneName == ((eScenes)i).ToString() ){
					CurrentScene = (eScenes)i;
					break;
				}
			}

        }
        if (!Application.isMobilePlatform)
        {
			Cursor.SetCursor(v_PrefabManager.v_Cursor, Vector2.zero , CursorMode.Auto);
        }
        Heroes = new CharacterHero[3];
        GameBalance.RecalculateDamage();

        Globals.pPause = false;
        // The audio controller is created once and then reused by every later screen while the
        // static reference is not null.
        if (AudioControlInstance == null)
        {
            AudioControlInstance = (AudioControl)AudioControl.Instantiate(v_PrefabManager.v_Prefab_AudioControl);
        }
        Fader = PrefabManager.SpawnAndAttach(v_PrefabManager.v_Prefab_Fading).GetComponent<Fading>();
        // Fades out with the color stored by the previous screen's ChangeScene, or the enum's
        // default on the first load.
        Fader.ShowFadeOut(mNextFaderColor, 0.5f);
        mState = ScreenState.Idle;
        mCameraMain = GetComponent<Camera>();

        if (mKeepLogic)
        {
            // A kept session only survives into scenes with heroes; any other scene drops the
            // flag.
            if (!IsGameplayScene(CurrentScene))
            {
                mKeepLogic = false;
            }

        }
        if (mKeepLogic == true)
        {
            LastLoadedScene = eScenes.COUNT;
            SaveManager.LoadAll();
            if (GameSession.HasValidParty())
            {
                PendingRequest = SaveManager.OpenCollectionReader();
                // If the save was made in another scene, the game jumps straight there with a
                // zero-length fade. Building this screen is skipped, and mKeepLogic is set again
                // so the target scene restores the session too.
                if (SaveManager.GetCurrentScene() != CurrentScene)
                {
                    ChangeScene(SaveManager.GetCurrentScene(), true, Fading.eFadingColors.Black, 0.0f);
                    return;
                }
            }
            else
            {
                PendingRequest = null;
             }
        }

        InputController = new ControllerCursorNavigator();

        // BuildScreen runs while PendingRequest is still open, so the reader has to be closed and
        // cleared only after it.
        BuildScreen();
        TileSkyBackground();
        SaveManager.CloseReader();
        PendingRequest = null;
        // Stats are saved only on a fresh entry into a gameplay scene with a valid party, not
        // after restoring a saved session.
        if (!mKeepLogic && IsGameplayScene(CurrentScene) && GameSession.HasValidParty())
        {
            SaveManager.SaveStats();
        }
        lSceneInitializer.HideLoadScreen();
        mKeepLogic = false;
        RefreshUiElements();
        OnScreenReady();
        // Controller focus starts on the subclass's default button, which is null unless
        // GetDefaultButton is overridden.
        if (ControllerCursorNavigator.NavigationEnabled)
        {
            InputController.SetFocusedButton(GetDefaultButton());
        }
    }

    private void Update()
    {
        UpdateEvents.Update();

        switch (mState)
        {
            case ScreenState.Idle:

                UpdateScreen();
                InputController.RefreshFocus();
                // mEscWasPressed makes this fire only on the frame Escape goes down. It also needs
                // the fader to be idle, no mouse button held and no touches, and it runs only on
                // mobile or in the editor.
                bool lEscapeIsPressed = Input.GetKey(KeyCode.Escape);
                if (lEscapeIsPressed && !mEscWasPressed && Fader.IsIdle() && !Input.GetMouseButton(0) && !Input.GetMouseButton(1) && !Input.GetMouseButton(2) && Input.touchCount <= 0)
                {
                    if (Application.isMobilePlatform || Application.isEditor)
                    {
                        EventSystemButtonBack();
                    }
                }

                mEscWasPressed = lEscapeIsPressed;
                break;
            case ScreenState.FadingOut:
                // Waits until the fade started by ChangeScene has finished before loading the
                // stored scene.
                if (Fader.IsIdle())
                {
                    Globals.LoadScene(mNextScene);
                }
                break;
        }
    }
    /// <summary>
    /// Go to another screen
    /// </summary>
    /// <param name="iEScene">The name of the scene</param>
    /// <param name="iKeepLogic">If true the next scene must have logic attached</param>
    /// <param name="iFaderColor">The color/type of the fade</param>
    /// <param name="iFaderTime">How long will the fading be</param>
    public void ChangeScene(eScenes iEScene, bool iKeepLogic = false, Fading.eFadingColors iFaderColor = default(Fading.eFadingColors), float iFaderTime = 0.0f)
    {
        // Closes any open save reader, stores the flag and fade color in statics for the next
        // scene, and nulls Current so nothing addresses this screen during the fade. Update then
        // loads mNextScene once the fader is idle.
        SaveManager.CloseReader();
        mKeepLogic = iKeepLogic;
        Current = null;
        Globals.DisableAllButtons();
        mNextFaderColor = iFaderColor;
        Fader.ShowFadeIn(mNextFaderColor, iFaderTime);
        mNextScene = iEScene;
        mState = ScreenState.FadingOut;

    }

    /// <summary>
    /// Calculates position of mouse on screen dependent on screen size
    /// </summary>
    /// <returns>Position of mouse on screen</returns>
    public static Vector2 GetMouseWorldPosition()
    {
        try
        {
            // If Current is null, as it is after ChangeScene, the exception is caught and the
            // fixed fallback point below is returned.
            Vector2 lClampedMousePos = (Vector2)ScreenBase.Current.mCameraMain.ScreenToWorldPoint(Input.mousePosition);
            // Divides out the tk2d camera's scale so the position is in that camera's unscaled
            // units.
            lClampedMousePos.x /= tk2dCamera.inst.transform.localScale.x;
            lClampedMousePos.y /= tk2dCamera.inst.transform.localScale.y;
            return lClampedMousePos;
        }
        catch (System.Exception)
        {

        }
        return new Vector2(160, 120);
    }

    protected void HookHeroEvents()
    {
        if (CurrentScene != eScenes.eSceneTavern)
        {
            GameSession.Noop();
        }
        // Materials are captured in hero order, so index i here matches Heroes[i] in
        // RestoreHeroMaterials; this method must run before that one.
        mHeroMaterials = new List<Material>();
        GameSession.SpawnPartyHeroes(ref Heroes, (this is BattleLogic));
        for (int i = 0; i < Heroes.Length; i++)
        {
            mHeroMaterials.Add(Heroes[i].renderer.material);
            Heroes[i].SetSelectedCallback(EventSelectHero);
            // Two active and three passive item slots are checked; each occupied slot's button,
            // and each skill's "Selector" button, reports to OnItemButtonDown.
            for (int j = 0; j < 2; j++)
            {
                if (Heroes[i].activeItems[j] != null)
                {
                    tk2dButton helper = Heroes[i].activeItems[j].GetComponentInChildren<tk2dButton>();
                    helper.ButtonDownEvent += new tk2dButton.ButtonHandlerDelegate(OnItemButtonDown);
                }
            }
            for (int j = 0; j < 3; j++)
            {
                if (Heroes[i].passiveItems[j] != null)
                {
                    tk2dButton helper = Heroes[i].passiveItems[j].GetComponentInChildren<tk2dButton>();
                    helper.ButtonDownEvent += new tk2dButton.ButtonHandlerDelegate(OnItemButtonDown);
                }
            }
            for (int j = 0; j < Heroes[i].skills.Length; j++)
            {
                tk2dButton helper = Heroes[i].skills[j].transform.FindChild("Selector").GetComponent<tk2dButton>();
                helper.ButtonDownEvent += new tk2dButton.ButtonHandlerDelegate(OnItemButtonDown);
            }
        }
        RestoreHeroMaterials();
    }

    protected void RestoreHeroMaterials()
    {
        // Living heroes get back the material captured in HookHeroEvents.
        for (int i = 0; i < Heroes.Length; i++)
        {
            if (Heroes[i].IsAlive())
            {
                Heroes[i].renderer.material = mHeroMaterials[i];
            }
            else
            {
                // Each dead hero gets its own copy of the ghost material that takes the hero's own
                // texture.
                Material lGhost = new Material(v_Mat_HeroGhost);
                lGhost.SetTexture("_MainTex", mHeroMaterials[i].GetTexture("_MainTex"));
                Heroes[i].renderer.material = lGhost;
            }
        }
    }

    protected void RefreshItems(bool iAddInvisibleItems = false)
    {
        // With false the list is rebuilt from scratch. With true the existing Items are kept and
        // only save entries not yet wrapped by an Item are added.
        if (!iAddInvisibleItems)
        {
            Items = new List<Item>();
        }
        for (int i = 0; i < GameSession.CurrentSave.Items.Count; i++)
        {
            bool lShouldBeAdded = true;
            Item2 lDataItem = GameSession.CurrentSave.Items[i];
            if (iAddInvisibleItems)
            {
                foreach (Item item in Items)
                {
                    // Compares by reference, so only the very same data object counts as already
                    // present.
                    if ((object)item.GetData() == (object)lDataItem)
                    {
                        lShouldBeAdded = false;
                        break;
                    }
                }
            }
            if (lShouldBeAdded)
            {
                switch (GameSession.CurrentSave.Items[i].itemType)
                {
                    case eItemTypes.Active:
                        Items.Add((Item)Item.CreateActive(GameSession.CurrentSave.Items[i].activeItem));
                        Items[Items.Count - 1].GetComponentInChildren<tk2dButton>().ButtonDownEvent += new tk2dButton.ButtonHandlerDelegate(OnItemButtonDown);
                        break;
                    case eItemTypes.Passive:
                        Items.Add((Item)PrefabManager.SpawnAndAttach(v_PrefabManager.v_Prefab_ItemPassive).GetComponent<ItemPassive>());
                        Items[Items.Count - 1].Initialize(GameSession.CurrentSave.Items[i]);
                        Items[Items.Count - 1].GetComponentInChildren<tk2dButton>().ButtonDownEvent += new tk2dButton.ButtonHandlerDelegate(OnItemButtonDown);
                        break;
                    case eItemTypes.Potion:
                        Items.Add((Item)PrefabManager.SpawnAndAttach(v_PrefabManager.v_Prefab_ItemPotion).GetComponent<ItemPotion>());
                        Items[Items.Count - 1].Initialize(GameSession.CurrentSave.Items[i]);
                        Items[Items.Count - 1].GetComponentInChildren<tk2dButton>().ButtonDownEvent += new tk2dButton.ButtonHandlerDelegate(OnItemButtonDown);
						break;
                }
                // Each newly created item starts deactivated.
                GeneralExtensions.Deactivate(GeneralExtensions.Last<Item>(Items));
            }
        }
    }

    public List<CharacterHero> GetLivingHeroes()
    {
        List<CharacterHero> lList = new List<CharacterHero>();
        // Empty slots and dead heroes are skipped; the hero order is kept.
        for (int i = 0; i < Heroes.Length; i++)
        {
            if (Heroes[i] != null)
            {
                if (Heroes[i].IsAlive())
                {
                    lList.Add(Heroes[i]);
                }
            }
        }
        return lList;
    }
    /// <summary>
    /// These scenes contain heroes that can be changed via inventory interaction, dragging and dropping including their characteristics.
    /// </summary>
    /// <param name="iSceneValue">Scene identifier</param>
    /// <returns>If true this scene contains changable heroes</returns>
    public static bool IsGameplayScene(eScenes iSceneValue)
    {
        // Start uses this both to decide whether a kept session survives and whether stats are
        // saved.
        return iSceneValue == eScenes.eSceneInventory || iSceneValue == eScenes.eSceneBattle ||
               iSceneValue == eScenes.eSceneRoomTreasure || iSceneValue == eScenes.eSceneTown ||
               iSceneValue == eScenes.eSceneTavern || iSceneValue == eScenes.eSceneLibrary ||
               iSceneValue == eScenes.eSceneTemple || iSceneValue == eScenes.eSceneOverland;
    }

    public void RemoveItem(Item iItem, ref List<Item> iItems, bool iDestroyFromX360Menu)
    {

        // An item in the given list is removed from it and from the save's item list. Otherwise
        // every hero slot holding it is cleared in both the scene hero and the matching save hero
        // at the same indices.
        if (iItems.Contains(iItem))
        {
            GameSession.CurrentSave.Items.Remove(iItem.GetData());
            iItems.Remove(iItem);
        }
        else
        {
            for (int i = 0; i < Heroes.Length; i++)
            {
                for (int j = 0; j < Heroes[i].activeItems.Length; j++)
                {
                    if (Heroes[i].activeItems[j] == iItem)
                    {
                        Heroes[i].activeItems[j] = null;
                        GameSession.CurrentSave.Heroes[i]._activeItems[j] = null;
                    }
                }
                for (int j = 0; j < Heroes[i].passiveItems.Length; j++)
                {
                    if (Heroes[i].passiveItems[j] == iItem)
                    {
                        Heroes[i].passiveItems[j] = null;
                        GameSession.CurrentSave.Heroes[i]._passiveItems[j] = null;
                    }
                }
            }
        }
        // The item's GameObject is destroyed only when this flag is set; otherwise the caller
        // keeps it.
        if (iDestroyFromX360Menu)
        {
            Object.Destroy(iItem.gameObject);
        }
    }

    protected void TileSkyBackground()
    {
        if (this.v_SkyTiled == null)
        {
            return;
        }
        GameObject lBackground = this.v_SkyTiled.GetComponentInChildren<tk2dSprite>().gameObject;
        float lWidthBackground = lBackground.transform.GetWidth();
        // Example: a 100-unit-wide tile gives CeilToInt(3.2) = 4, so copies are placed at x = 100,
        // 200 and 300 next to the original at 0. A tile 320 units or wider adds no copies.
        int lMaxNumbScreen = Mathf.CeilToInt(320f / lWidthBackground);
        for (int i = 1; i < lMaxNumbScreen; i++)
        {
            tk2dSprite helper = (Instantiate(lBackground) as GameObject).GetComponent<tk2dSprite>();
            helper.SetParent(this.v_SkyTiled);
            helper.SetLocalPosition(lWidthBackground * i, 0f, 0f);
        }
    }

    protected virtual void OnScreenReady()
    {
    }

    public virtual void SyncTownState(EncryptedFileWriter iWriter)
    {
    }

    public virtual void HandlePendingRequest(EncryptedBinaryReader iReader)
    {
    }

    protected virtual void OnBeforeExit()
    {
    }

    /// <summary>
    /// Called once from Start after the save has been loaded and before sky tiling, closing the
    /// reader and OnScreenReady.
    /// </summary>
    protected abstract void BuildScreen();

    private static void SetTextScaleInMesh()
    {
        // Includes inactive children, so hidden text meshes are localized as well.
        Component[] lComponentArray = tk2dCamera.inst.transform.GetComponentsInChildren(typeof(Transform), true);
        for (int i = 0; i < lComponentArray.Length; i++)
        {
            tk2dTextMesh lTextMesh = lComponentArray[i].GetComponent<tk2dTextMesh>();
            if (lTextMesh != null)
            {
                // Text that starts with "GUI" is taken as a TextKey name and replaced by the
                // localized string; any other text is left as it is.
                if (lTextMesh.text.StartsWith("GUI"))
                {
                    TextKey lEntry = Globals.ParseEnum<TextKey>(lTextMesh.text);
                    lTextMesh.SetText(LocalizeKey(lEntry));
                }    
            }

        }
    }
    private static void UpdateTextMashes()
    {
        // FindObjectsOfType returns only active objects, so inactive text meshes are not committed
        // here.
        Object[] lText = Object.FindObjectsOfType(typeof(tk2dTextMesh));
        for (int i = 0; i < lText.Length; i++)
        {
            ((tk2dTextMesh)lText[i]).Commit();
        }
    }
    private static void UpdateButtonColliders()
    {
        Object[] lButtons = Object.FindObjectsOfType(typeof(tk2dButton));
        for (int i = 0; i < lButtons.Length; i++)
        {
            // Only visible buttons get their colliders refreshed.
            if (((tk2dButton)lButtons[i]).IsVisible())
            {
                ((tk2dButton)lButtons[i]).ForceUpdateCollider();
            }
        }
    }
    /// <summary>
    /// Will be called after loading a new screen.
    /// </summary>
    public static void RefreshUiElements()
    {
        UpdateButtonColliders();
        UpdateTextMashes();
    }
    /// <summary>
    /// Global Method to get text in the right language from meta data
    /// </summary>
    /// <param name="iLanguageEntry">Enum written exactly how it is saved in the meta data as a string. Inclusive GUI.</param>
    /// <returns>String in current configured language.</returns>
    protected static string LocalizeKey(TextKey iLanguageEntry)
    {
        return StringTable.Get(iLanguageEntry);
    }
    public static string GetLanguageCode()
    {
        // German returns "GER"; every other language falls through to "ENG".
        switch (GameSettings.CurrentLanguage)
        {
            default:
                return "ENG";
            case GameSettings.eLanguages.German:
                return "GER";

        }
    }

    private void LastPositionOfScene()
    {
        OnBeforeExit();
    }
    public static void SetCheckboxSprite(tk2dSprite iCheckmark, bool iIsTurnedOn)
    {
        iCheckmark.SetSprite(iIsTurnedOn ? "Checkbox_Checked" : "Checkbox_Unchecked");
    }

    public static bool IsNavigationEnabled()
    {
        return ControllerCursorNavigator.NavigationEnabled;
    }

    #region Events

    /// <summary>
    /// Enables on down functionaltiy for all arrows and objects next and above the items in inventory
    /// </summary>
    /// <param name="iSender">Arrow of Object above item</param>
    public void OnItemButtonDown(tk2dButton iSender)
    {
        // Item buttons are children of their item, so the Item is looked up on the button's parent
        // object.
        EventSelectItem(iSender.transform.parent.gameObject.GetComponent<Item>());
    }
    public void EventButtonHelp()
    {
        v_Popup_Help.Open();
    }
    public virtual void EventButtonPause()
    {
        // Does nothing when no pause popup is assigned.
        if (v_Popup_Pause != null)
        {
            v_Popup_Pause.Open();
        }
    }
    public void EventButtonQuestLog()
    {
        v_Popup_QuestLog.Open();
    }
    public void EventButtonSaveAndExit()
    {
        // The subclass's exit hook runs before the transition to the title menu with a black,
        // zero-length fade and no kept session.
        OnBeforeExit();
        ChangeScene(eScenes.eSceneTitleMenu, false, Fading.eFadingColors.Black, 0f);
    }
    protected virtual void EventSelectHero(CharacterHero iHero)
    {
        
    }
    protected virtual void EventSelectItem(Item iItem)
    {
        
    }
    public virtual void EventShopClosed()
    {
        
    }
    public virtual void EventSystemButtonBack()
    {

    }
    /// <summary>
    /// Called every frame while Idle, before the focus refresh and the Escape check.
    /// </summary>
    protected abstract void UpdateScreen();
    public virtual tk2dButton GetDefaultButton()
    {
        return null;
    }
    #endregion
}
