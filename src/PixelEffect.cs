/*
 * Plays one battle effect on a reusable object through three states: an optional delay, a
 * projectile that travels to a target, and an impact animation with an optional element overlay.
 * The public play methods store the effect profile and element, place the object, and either start
 * the delay timer or call SetState, which picks the sprite, tick and sound for the state and
 * starts the animation. Each frame, Update polls the timer, the mover or the animations and
 * advances the state. The sequence ends in Finish, which clears the enabled flag and deactivates
 * the object so it can be reused.
 */
using System;
using UnityEngine;

public class PixelEffect : MonoBehaviour {
    #region Classes



    #endregion



    #region Enums



    /// <summary>
    /// Delay waits on p_Timer, Projectile waits for v_BehaviorMove to stop, and Impact waits for
    /// both animations to end; Delay and Projectile both lead into Impact, and Impact leads to
    /// Finish.
    /// </summary>
    private enum eEffectStates{
        Delay = 0,
        Projectile,
        Impact,
    }



    #endregion



    #region Variables, Editor



    public Animation2D v_Animation;
    public Animation2D v_AnimationElement;
    public BehaviorMove v_BehaviorMove;

    #endregion



    #region Variables, Object



    /// <summary>
    /// Set by SetState and StartDelay and cleared by Finish; while false, Update does nothing, and
    /// IsIdle and IsRunning report it.
    /// </summary>
    private bool p_Enabled = false;
    private EffectProfile p_Effect;

    //States
    private eEffectStates p_State;



    /// <summary>
    /// Created on the first delayed impact and reused by later ones.
    /// </summary>
    private Timer p_Timer = null;


    #endregion



    #region Variables, Behind The Scenes

    /// <summary>
    /// Travel time given to MoveTo when a caller passes a shot delay of zero or less.
    /// </summary>
    private static float p_ShotDelay = 0.65f;
    /// <summary>
    /// Animation ticks used when the profile's Scale is zero or less, one for each state.
    /// </summary>
    private static float p_DefaultImpactTick = Globals.Tenth;
    private static float p_DefaultProjectileTick = Globals.Quarter;

    /// <summary>
    /// Where a delayed impact appears once its timer ends; only PlayEffectAt sets it.
    /// </summary>
    private Vector2 p_PositionOverride = Vector2.zero;
    /// <summary>
    /// Any value other than Neutral adds the element overlay during Impact; PlayEffectBetween and
    /// PlayEffectAt reset it to Neutral.
    /// </summary>
    private eElements p_Element = eElements.Neutral;

    #endregion



    #region Methods, Runtime



    private void Update() {
        if (p_Enabled == false) {
            return;
        }

        switch (p_State) {
            //WAITING TO FIRE
            case eEffectStates.Delay:
                if (p_Timer.IsComplete()) {
                    // PlayEffectAt parked the object off-screen, so it is moved to the stored spot
                    // before the impact starts.
                    Extensions.GeneralExtensions.SetLocalPosition(this, p_PositionOverride);
                    SetState(eEffectStates.Impact, p_Effect, false);
                }
                break;


            case eEffectStates.Impact:
                //Hide element effect when the animation ends
                if (v_AnimationElement.IsPlaying() == false) {
                    // The overlay may end before the main animation, so it is parked far
                    // off-screen until the next element impact moves it back.
                    Extensions.GeneralExtensions.SetLocalPosition(v_AnimationElement, -10000f, -10000f);
                }


                //Check for finished
                if (v_Animation.IsPlaying() == false && v_AnimationElement.IsPlaying() == false) {
                    Finish();
                }
                break;


            case eEffectStates.Projectile:
                // Arrival is detected by the mover stopping, so the impact plays wherever the
                // projectile ended; the flip is cleared after SetState has started the impact.
                if (v_BehaviorMove.IsMoving() == false) {
                    SetState(eEffectStates.Impact, p_Effect, false);
                    v_Animation.FlipX(false);
                }
                break;
        }
    }

    public void Finish() {
        p_Enabled = false;
        Extensions.GeneralExtensions.Deactivate(this);
    }

    /// <summary>
    /// Only x is chosen by the caller, and y is fixed to the hero row. With a projectile type, the
    /// effect starts at positionX and moves to targetX; otherwise the impact plays at once at
    /// targetX. A null profile leaves every field and the state unchanged.
    /// </summary>
    public void PlayEffect(float positionX, float targetX, EffectProfile effect, float p_ShotDelayOverride = 0f, eElements element = eElements.Neutral) {
        if (effect == null) {
            return;
        }

        p_Effect = effect;
        p_Element = element;

        if (p_Effect.ProjectileType != EffectTypes.eEffectTypesProjectile.None) {
            SetState(eEffectStates.Projectile, p_Effect, true);
            //Used to reset the top-left position of this effect as it is located inside of the container.
            Extensions.GeneralExtensions.SetLocalPosition(this, positionX, BattleGUI.HeroRowY + 16f, BattleGUI.MoveDuration - 15f);
            // A zero, negative or omitted override falls back to p_ShotDelay, 0.65.
            if (p_ShotDelayOverride <= 0f) {
                p_ShotDelayOverride = p_ShotDelay;
            }
            // SetState has already run, so the projectile animation is looping while it moves.
            v_BehaviorMove.MoveTo(targetX, p_ShotDelayOverride);
        }
        else {
            SetState(eEffectStates.Impact, p_Effect, false);
            float whitespace = 16f;
            Extensions.GeneralExtensions.SetLocalPosition(this, targetX, BattleGUI.HeroRowY + whitespace, BattleGUI.MoveDuration - 15f);
        }
    }

    /// <summary>
    /// Works like PlayEffect but with free 2D start and end points, and it always clears the
    /// element, so no overlay plays.
    /// </summary>
    public void PlayEffectBetween(Vector2 position, Vector2 target, EffectProfile effect, float p_ShotDelayOverride = 0f) {
        if (effect == null) {
            return;
        }

        p_Effect = effect;
        p_Element = eElements.Neutral;
        if (p_Effect.ProjectileType != EffectTypes.eEffectTypesProjectile.None) {
            SetState(eEffectStates.Projectile, p_Effect, true);
            Extensions.GeneralExtensions.SetLocalPosition(this, position);
            if (p_ShotDelayOverride <= 0f) {
                p_ShotDelayOverride = p_ShotDelay;
            }
            v_BehaviorMove.MoveTo(target, p_ShotDelayOverride);
        }
        else {
            SetState(eEffectStates.Impact, p_Effect, false);
            Extensions.GeneralExtensions.SetLocalPosition(this, target);
        }
    }

    /// <summary>
    /// Returns before storing anything when the profile has no impact type. A positive delay hides
    /// the object at (-10000, -10000), keeps the target in p_PositionOverride and lets Update's
    /// Delay case start the impact later; otherwise the impact plays here at once.
    /// </summary>
    public void PlayEffectAt(float p_PositionNewX, float p_PositionNewY, EffectProfile effect, float ImpactDelay = 0f) {
        if (effect.ImpactType == EffectTypes.eEffectTypesImpact.None) {
            return;
        }
        p_Effect = effect;
        p_Element = eElements.Neutral;
        if (ImpactDelay > 0f) {
            p_PositionOverride.x = p_PositionNewX;
            p_PositionOverride.y = p_PositionNewY;
            Extensions.GeneralExtensions.SetLocalPosition(this, -10000f, -10000f);
            StartDelay(ImpactDelay);
        }
        else {
            Extensions.GeneralExtensions.SetLocalPosition(this, p_PositionNewX, p_PositionNewY);
            SetState(eEffectStates.Impact, p_Effect, false);
        }
    }
    /// <summary>
    /// Takes the tick from the profile's Scale and falls back to the state's default. For example,
    /// an impact with Scale 0 uses p_DefaultImpactTick, while a projectile with Scale 0.2 keeps
    /// 0.2.
    /// </summary>
    private void SetState(eEffectStates state, EffectProfile effect, bool LoopLastFrame = false) {
        string effectName = string.Empty;
        EffectTypes.eEffectSounds soundName = EffectTypes.eEffectSounds.None;
        float tick = effect.Scale;
        p_State = state;
        switch (state) {
            case eEffectStates.Projectile:
                effectName = effect.ProjectileType.ToString();
                soundName = effect.ProjectileSound;
                if (tick <= 0f) {
                    tick = p_DefaultProjectileTick;
                }
                break;

            case eEffectStates.Impact:
                effectName = effect.ImpactType.ToString();
                soundName = effect.ImpactSound;
                if (tick <= 0f) {
                    tick = p_DefaultImpactTick;
                }
                break;
        }

        // Both enums' None members print as "None", so a missing type for either state ends the
        // effect here instead of requesting a sprite named "None_1".
        if (effectName == EffectTypes.eEffectTypesImpact.None.ToString()) {
            Finish();
            return;
        }

        Extensions.GeneralExtensions.Activate(this);
        p_Enabled = true;

        v_Animation.v_Frames = string.Empty;
        v_Animation.v_Tick = tick;
        // The sprite name is the enum member's name plus "_1", so each member needs a sprite of
        // that name.
        v_Animation.ChangeSprite(effectName + "_1");
        // Projectiles loop until the mover stops; impacts play once so Update can detect their
        // end.
        if (LoopLastFrame) {
            v_Animation.Play();
        }
        else {
            v_Animation.PlayOnce();
        }


        // Without an overlay, the element animation is stopped and hidden, so Update's Impact
        // check sees it as not playing and can finish.
        if (p_State == eEffectStates.Impact && p_Element != eElements.Neutral) {
            PlayElementEffect(tick);
        }
        else {
            v_AnimationElement.Stop();
            Extensions.GeneralExtensions.SetLocalPosition(v_AnimationElement, -10000f, -10000f);
        }

        if (soundName != EffectTypes.eEffectSounds.None) {
            ScreenBase.AudioControlInstance.PlaySoundEffect(soundName, false);
        }
    }

    /// <summary>
    /// Puts the object in Delay without calling SetState, so no animation or sound starts until the
    /// timer completes.
    /// </summary>
    private void StartDelay(float ImpactDelay) {
        if (p_Timer == null) {
            p_Timer = new Timer(Timer.eTimerModes.Once, ImpactDelay, false);
        }
        p_Timer.Play(ImpactDelay, 0f);
        p_State = eEffectStates.Delay;
        Extensions.GeneralExtensions.Activate(this);
        p_Enabled = true;
    }
    public bool IsIdle() {
        return p_Enabled == false;
    }
    public bool IsRunning() {
        return p_Enabled;
    }
    /// <summary>
    /// The overlay sits at the effect's local origin and uses the main impact's tick. Its frame
    /// list names frames 1 to 5 twice each, and its sprite name is the element's name followed by
    /// "Attack_1".
    /// </summary>
    private void PlayElementEffect(float Tick) {
        string elementName = p_Element.ToString();

        Extensions.GeneralExtensions.SetLocalPosition(v_AnimationElement, 0f, 0f);
        v_AnimationElement.v_Frames = "1,1,2,2,3,3,4,4,5,5";
        v_AnimationElement.v_Tick = Tick;
        v_AnimationElement.ChangeSprite(elementName + "Attack_1");
        v_AnimationElement.PlayOnce();
    }

    #endregion
}
