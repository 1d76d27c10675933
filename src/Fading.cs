/*
 * Drives a full-screen colored sprite that fades in to opaque or out to transparent. ShowFadeIn
 * and ShowFadeOut resize the sprite to cover 320 by 240, activate it and start a one-shot timer.
 * Update sets alpha from the timer's progress each frame. When the timer completes, Update returns
 * to Idle and deactivates the object if it was fading out. IsIdle lets callers wait for a fade to
 * finish.
 */
using UnityEngine;
using Extensions;

public class Fading : MonoBehaviour {

    #region Public Static Var
    public enum eFadingColors {
        Black = 0,
        White,
        RedOverlandBattle
    }
    #endregion

    #region Private Static Var
    private const float FADEIN_DURATION = 0.5f;
    #endregion

    #region Private Var
    private tk2dSprite v_Sprite;

    private Timer v_Timer_Fading;

    private eFadingStates v_FadingState;

    private Color v_Color;

    private enum eFadingStates {
        Idle = 0,
        FadingIn,
        FadingOut
    }
    #endregion

    #region Mono / Init
    private void Awake() {
        v_Sprite = GetComponent<tk2dSprite>();
        v_Timer_Fading = new Timer(Timer.eTimerModes.Once, 1, true);
        v_FadingState = eFadingStates.Idle;

        // to hide object from other sprites/tiles
        this.SetLocalZ(10000);
    }

    private void Update() {
        if (v_FadingState != eFadingStates.Idle) {
            // Fade in fade out
            switch (v_FadingState) {
                case eFadingStates.FadingIn:
                    // Alpha
                    v_Color.a = v_Timer_Fading.GetProgress();
                    break;
                case eFadingStates.FadingOut:
                    // Alpha
                    v_Color.a = 1 - v_Timer_Fading.GetProgress();
                    break;
            }

            v_Sprite.color = v_Color;

            // Invoke on timer finished
            if (v_Timer_Fading.IsComplete()) {
                // After a fade-in the sprite stays opaque and active; only a fade-out deactivates
                // it.
                if (v_FadingState == eFadingStates.FadingOut) {
                    this.Deactivate();
                }

                v_FadingState = eFadingStates.Idle;
            }
        }
    }
    #endregion

    #region Start fading
    public void StartFadeIn(Color pColor, float pDuration) {
        v_FadingState = eFadingStates.FadingIn;

        v_Color = pColor;
        v_Color.a = 0;
        v_Sprite.color = v_Color;

        // Both starts set the initial alpha right away, so the first frame before Update runs
        // already matches the fade.
        v_Timer_Fading.Play(pDuration, 0);
    }

    public void StartFadeOut(Color pColor, float pDuration) {
        v_FadingState = eFadingStates.FadingOut;

        v_Color = pColor;
        v_Color.a = 1;
        v_Sprite.color = v_Color;

        v_Timer_Fading.Play(pDuration, 0);
    }
    #endregion

    #region Show / Hide
    private void InitDeactivated() {
        // The 320 by 240 scale, centred at (160, 120), stretches the sprite over the screen area.
        base.transform.localScale = new Vector3(320, 240, 1);
        base.transform.localPosition = new Vector3(160, 120, 2.5f);
        this.Activate();
    }

    public Color GetColor(eFadingColors pColor) {
        switch (pColor) {
            case eFadingColors.Black:
                return Color.black;
            case eFadingColors.White:
                return Color.white;
            case eFadingColors.RedOverlandBattle:
                // A dark red at 100 of 255, fully opaque.
                return new Color32(100, 0, 0, 255);
            default:
                return Color.black;
        }
    }

    public void ShowFadeIn(eFadingColors pColor, float pDuration = FADEIN_DURATION) {
        InitDeactivated();
        // A zero or negative duration falls back to 0.5 here, while ShowFadeOut passes its
        // duration on unchanged.
        this.StartFadeIn(GetColor(pColor), pDuration > 0 ? pDuration : FADEIN_DURATION);
    }

    public void ShowFadeOut(eFadingColors pColor, float pDuration = FADEIN_DURATION) {
        InitDeactivated();
        this.StartFadeOut(GetColor(pColor), pDuration);
    }

    public bool IsIdle() {
        return v_FadingState == eFadingStates.Idle;
    }
    #endregion
}
