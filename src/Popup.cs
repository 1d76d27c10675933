/*
 * Drives a modal popup that slides between two fixed local positions while a darkening sprite
 * fades in or out, stepping a four-state machine (Hidden, Opening, Open, Closing) once per frame
 * in Update. Open and Close only set the state and restart mTimer. Update reads the timer's
 * progress to interpolate, and when the timer completes it settles the final position, unblocks
 * all tk2d buttons and moves controller focus. A static OpenPopups list, shared by every popup,
 * records which popups are not Hidden, and update_popup_places keeps it current after each state
 * change and each frame; Close uses its count to decide whether to lift the global pause.
 */
using UnityEngine;
using System.Collections.Generic;
using Extensions;

public class Popup : MonoBehaviour
{
    protected enum ePopupStates { Hidden, Opening, Open, Closing }

    /// <summary>
    /// Passed to mTimer as the duration of a normal slide; it is not used as a colour value.
    /// </summary>
    private const float eClass_Transparency = 0.30f;

    private const float eClass_DarkeningTransparency = 190.0f / 255.0f;

    private static readonly Vector2 ClosedPosition = new Vector2(160.0f, 120.0f);

    private static readonly Vector2 OpenedPosition = new Vector2(160.0f, 360.0f);

    /// <summary>
    /// Ordered by when each popup left Hidden, so the last entry is the most recently opened one.
    /// </summary>
    protected static List<Popup> OpenPopups = new List<Popup>();

    public tk2dSprite v_DarkeningBackground;

    public bool v_Autostart;

    public tk2dButton v_CtrlInp_Button_Initial;

    protected ePopupStates State;

    private Timer mTimer;

    private bool bInitialized;

    public Container Content;

    /// <summary>
    /// The button that had controller focus before Open, handed back to the input controller when
    /// the closing slide ends.
    /// </summary>
    private tk2dButton mInitial;

    protected virtual void OnInitialize()
    {
    }

    protected virtual void OnUpdate()
    {
    }

    void Start()
    {
        Init();
    }

    void Init()
    {
        // Start and Open both call Init, so an Open issued before Start still finds Content and
        // mTimer set, and the second call returns here.
        if (bInitialized)
        {
            return;
        }

        Content = GetComponent<Container>();

        mTimer = new Timer(Timer.eTimerModes.Once, eClass_Transparency, true);

        // An autostart popup begins fully shown at its resting spot with buttons unblocked;
        // otherwise it waits inactive at OpenedPosition.
        if (v_Autostart)
        {
            this.SetLocalPosition(ClosedPosition);
            this.Activate();
            State = ePopupStates.Open;
            tk2dButton.pAllButtonsBlocked = false;
            mTimer.Restart();
        }
        else
        {
            this.SetLocalPosition(OpenedPosition);
            this.Deactivate();
            State = ePopupStates.Hidden;
        }

        bInitialized = true;
        OnInitialize();
        update_popup_places();
    }

    void Update()
    {
        switch (State)
        {
            case ePopupStates.Hidden:
                {
                    this.Deactivate();
                }
                break;

            case ePopupStates.Opening:
                {
                    // Opening raises the darkening alpha from 0 to 190/255 along a sine curve
                    // while sliding from OpenedPosition to ClosedPosition, so a popup resting in
                    // view sits at ClosedPosition.
                    v_DarkeningBackground.color = new Color(0, 0, 0, Globals.LerpSine(0.00f, eClass_DarkeningTransparency, mTimer.GetProgress()));
                    transform.SetLocalPosition(Globals.LerpSine(OpenedPosition, ClosedPosition, mTimer.GetProgress()));

                    if (mTimer.IsComplete())
                    {
                        this.SetLocalPosition(ClosedPosition);
                        State = ePopupStates.Open;
                        tk2dButton.pAllButtonsBlocked = false;
                        ScreenBase.RefreshUiElements();
                        if (ControllerCursorNavigator.NavigationEnabled)
                        {
                            ScreenBase.Current.InputController.SetFocusedButton(v_CtrlInp_Button_Initial);
                        }
                    }
                }
                break;

            case ePopupStates.Closing:
                {
                    v_DarkeningBackground.color = new Color(0, 0, 0, Globals.LerpCosine(eClass_DarkeningTransparency, 0.00f, mTimer.GetProgress()));
                    transform.SetLocalPosition(Globals.LerpCosine(ClosedPosition, OpenedPosition, mTimer.GetProgress()));

                    if (mTimer.IsComplete())
                    {
                        this.SetLocalPosition(OpenedPosition);
                        State = ePopupStates.Hidden;
                        tk2dButton.pAllButtonsBlocked = false;
                        this.Deactivate();
                        if (ControllerCursorNavigator.NavigationEnabled && ScreenBase.Current != null)
                        {
                            ScreenBase.Current.InputController.SetFocusedButton(mInitial);
                        }
                    }
                }
                break;
        }

        if (State != ePopupStates.Hidden)
        {
            // Offsets the darkening sprite by the popup's distance from its resting spot: at
            // OpenedPosition (160,360) this gives (0,-240), and once settled it gives (0,0).
            v_DarkeningBackground.SetLocalPosition(ClosedPosition - (Vector2)transform.GetLocalPosition());
        }

        OnUpdate();
        update_popup_places();
    }

    void update_popup_places()
    {
        if (State == ePopupStates.Hidden)
        {
            if (OpenPopups.Contains(this))
            {
                OpenPopups.Remove(this);
            }
        }
        else
        {
            if (!OpenPopups.Contains(this))
            {
                OpenPopups.Add(this);
            }
        }
    }

    public virtual void Open()
    {
        Open(false);
    }

    public void Open(bool abFast)
    {
        if (ControllerCursorNavigator.NavigationEnabled)
        {
            mInitial = ScreenBase.Current.InputController.GetFocusedButton();
        }

        Globals.pPause = true;

        Init();

        this.SetLocalPosition(OpenedPosition);
        this.Activate();
        State = ePopupStates.Opening;
        // A fast open uses a near-zero duration, so the timer completes and the popup settles on
        // the next Update.
        mTimer.Play(abFast ? 0.0001f : eClass_Transparency, 0);
        v_DarkeningBackground.color = Globals.Transparent;
        // Buttons stay blocked for the whole slide; Update clears the flag when the timer
        // completes.
        tk2dButton.pAllButtonsBlocked = true;
        update_popup_places();

        ScreenBase.RefreshUiElements();
    }

    public void Close(bool abFast = false)
    {

        // Ignored when the popup is Hidden or already Closing, so repeated close calls don't
        // restart the slide.
        if (State != ePopupStates.Opening && State != ePopupStates.Open)
        {
            return;
        }

        State = ePopupStates.Closing;
        mTimer.Play(abFast ? 0.0001f : eClass_Transparency, 0);
        tk2dButton.pAllButtonsBlocked = true;
        update_popup_places();
        // This popup stays in OpenPopups while Closing, so a count of 1 means no other popup is
        // listed and the pause can end.
        if (OpenPopups.Count <= 1)
        {
            Globals.pPause = false;
        }
    }

    public bool IsVisible()
    {
        return State == ePopupStates.Opening || State == ePopupStates.Open;
    }

    public bool IsFullyOpen()
    {
        return State == ePopupStates.Open;
    }

    public void SetSlotRaised(int anIndex, bool abReverse)
    {
        if (abReverse)
        {
            // Moves the button in slot anIndex to x 0 when reversed, or to x 50 otherwise, at y
            // -30.
            Content.GetButton(anIndex).SetLocalPosition(0f, -30f);
        }
        else
        {
            Content.GetButton(anIndex).SetLocalPosition(50f, -30f);
        }
    }

    /// <summary>
    /// Returns true only when no popup is listed. Otherwise it starts closing the fully open popups
    /// and returns false, so the caller can try again later.
    /// </summary>
    public static bool TryCloseAll()
    {
        if (OpenPopups.IsEmpty())
        {
            return true;
        }

        // FindAll gives a separate list, so EventClose overrides that reopen a popup or change
        // OpenPopups don't disturb the loop; popups still sliding are skipped until a later call.
        foreach (Popup p in OpenPopups.FindAll(x => x.IsFullyOpen()))
        {
            p.EventClose();
        }

        return false;
    }

    public static void ClearOpenPopups()
    {
        if (OpenPopups == null)
        {
            OpenPopups = new List<Popup>();
        }

        OpenPopups.Clear();
    }

    public static Transform GetTopMostActivePopup()
    {
        // The most recently listed popup, or null when none is listed.
        return OpenPopups.IsEmpty() ? null : OpenPopups.Last().transform;
    }

    public virtual void EventClose()
    {
        Close(false);
    }
}
