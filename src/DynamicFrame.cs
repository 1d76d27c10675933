/*
 * Draws a blinking rectangular border of eight sprites, four corners and four edges, around a
 * tk2dButton. SetButton positions and scales the pieces to the button's rounded size. Update
 * alternates all eight sprites between v_Color1 and v_Color2 on a toggle timer. While a button is
 * set, Update also shows the frame only when that button is triggerable. Update does nothing until
 * the timer exists, which Start or an earlier EnsureBlinkTimer call creates.
 */
using UnityEngine;
using Extensions;

public class DynamicFrame : MonoBehaviour {

    #region Public Var
    // Public Var - SPRITE
    public tk2dSprite v_TL;
    public tk2dSprite v_TR;
    public tk2dSprite v_BL;
    public tk2dSprite v_BR;

    public tk2dSprite v_L;
    public tk2dSprite v_R;
    public tk2dSprite v_T;
    public tk2dSprite v_B;

    // Public Var - PROPERTIES
    public float v_Tick = Globals.Half;

    public Color v_Color1 = Color.white;
    public Color v_Color2 = Globals.Transparent;
    #endregion

    #region Private Var
    // Private Var - TIMER
    private Timer v_Timer_Blink;

    // Private Var - COMPONENT
    private tk2dButton v_Button;
    #endregion

    #region Mono
    private void Start() {
        EnsureBlinkTimer();
    }

    /// <summary>
    /// Creates the timer only once, so repeated calls do not reset the blink phase.
    /// </summary>
    public void EnsureBlinkTimer() {
        if (v_Timer_Blink == null) {
            v_Timer_Blink = new Timer(Timer.eTimerModes.Toggle, v_Tick, true);
            v_Timer_Blink.Restart();
        }
    }

    private void Update() {
        if (v_Timer_Blink == null) {
            return;
        }

        if (v_Timer_Blink.IsForward()) {
            v_TL.color = v_Color1;
            v_TR.color = v_Color1;
            v_BL.color = v_Color1;
            v_BR.color = v_Color1;

            v_L.color = v_Color1;
            v_R.color = v_Color1;
            v_T.color = v_Color1;
            v_B.color = v_Color1;
        }
        else {
            v_TL.color = v_Color2;
            v_TR.color = v_Color2;
            v_BL.color = v_Color2;
            v_BR.color = v_Color2;

            v_L.color = v_Color2;
            v_R.color = v_Color2;
            v_T.color = v_Color2;
            v_B.color = v_Color2;
        }

        // Triggerable ?
        if (v_Button != null) {
            // Visibility follows the button every frame, so the frame hides as soon as the button
            // stops being triggerable.
            this.SetVisible(v_Button.IsTriggerable());
        }
    }
    #endregion

    #region Auto adjust frame
    public void SetButton(tk2dButton pButton) {
        // Look at Button
        v_Button = pButton;

        if (pButton == null) {
            // A null button deactivates the frame, and Update stops tracking triggerability.
            this.Deactivate();
            return;
        }

        this.SetVisible(pButton.IsTriggerable());
        // Places the frame at the button's world position minus the parent's local position, which
        // needs a parent transform.
        this.SetLocalPosition(pButton.GetWorldPosition() - base.transform.parent.GetLocalPosition());
        this.SetLocalZ(3);

        // Clac border pixels
        float t_Border = 0;

        // Width/Height
        float t_Width = Globals.RoundToNearest(pButton.GetWidth()) + 2;
        // Each side gets 2 extra units. For example, if the width rounds to 38 and the height to
        // 21, the frame is 40 by 23. That gives X from -20 to 20 and Y from 11 down to -12, so an
        // odd height puts the extra unit at the bottom.
        float t_Height = Globals.RoundToNearest(pButton.GetHeight()) + 2;

        // X range
        float t_X_Min = -Mathf.Floor(t_Width * 0.5f) - t_Border;
        float t_X_Max = t_X_Min + t_Width + t_Border * 2;

        // Y range
        float t_Y_Max = Mathf.Floor(t_Height * 0.5f) + t_Border;
        float t_Y_Min = t_Y_Max - t_Height - t_Border * 2;

        // Corners
        v_TL.SetLocalPosition(t_X_Min, t_Y_Max);
        v_TR.SetLocalPosition(t_X_Max, t_Y_Max);
        v_BL.SetLocalPosition(t_X_Min, t_Y_Min);
        v_BR.SetLocalPosition(t_X_Max, t_Y_Min);

        // Lines
        v_L.SetLocalPosition(t_X_Min, 0);
        v_R.SetLocalPosition(t_X_Max, 0);
        v_T.SetLocalPosition(0, t_Y_Max);
        v_B.SetLocalPosition(0, t_Y_Min);

        // Edge scales are size / 4 rounded up, so a height of 23 gives 6 and a width of 40 gives
        // 10.
        v_L.transform.localScale = new Vector3(1, Mathf.Ceil(t_Height / 4.0f), 1);
        v_R.transform.localScale = new Vector3(1, Mathf.Ceil(t_Height / 4.0f), 1);
        v_T.transform.localScale = new Vector3(Mathf.Ceil(t_Width / 4.0f), 1, 1);
        v_B.transform.localScale = new Vector3(Mathf.Ceil(t_Width / 4.0f), 1, 1);
    }
    #endregion
}
