/*
 * Moves a sprite across the screen on a loop: after a random wait it picks a random sky sprite,
 * places itself just off one side and asks BehaviorMove to move it to the opposite side. Update
 * adds a timer-driven vertical bob to the Y every frame. SetWindSpeed shifts the target Y up or
 * down depending on travel direction, and re-issues the move if one is under way. The sprite-name
 * list is static, so it is filled once from the first instance's sprite collection and shared by
 * every instance.
 */
using UnityEngine;
using System.Collections.Generic;
using Extensions;

public class Decoy : MonoBehaviour {

    #region Public Static Var
    #endregion

    #region Public Var
    #endregion

    #region Private Var
    private Animation2D v_Animation2D;
    private BehaviorMove v_BehaviorMove;

    private Timer v_Timer_Open;
    private Timer v_Timer_Idle;

    private float v_CurrentStartY;

    private float v_CurrentTargetY;

    private float v_DistanceX;
    #endregion

    #region Private Static Var
    /// <summary>
    /// Two-element arrays passed to RandomUtil.Range as its bounds for the target and start Y.
    /// </summary>
    private static readonly float[] ARRAY_TARGETY = new float[] { 20, 60 };
    private static readonly float[] ARRAY_STARTY = new float[] { 20, 52 };
    private static readonly float v_Amplitude = 2;
    private static readonly float v_Duration = 6;

    private static readonly float[] ARRAY_IDLETIME = new float[] { 0.5f, 4 };

    private static List<string> v_SkyNames = null;
    #endregion

    #region Mono / Init
    private void Start() {
        // Get Sky Names
        if (v_SkyNames == null) {
            // Init List
            v_SkyNames = new List<string>();

            // Get Sprite Name
            tk2dSprite entityVisuals = GetComponent<tk2dSprite>();

            // Only names that start with "Sky" and end with "_1" are kept. If none match, the list
            // stays empty and is never rebuilt, because it is no longer null.
            foreach (tk2dSpriteDefinition t_Def in entityVisuals.GetSpriteCollection().spriteDefinitions) {
                string t_Name = t_Def.name;

                if (t_Name.StartsWith("Sky") && t_Name.EndsWith("_1")) {
                    v_SkyNames.Add(t_Name);
                }
            }
        }

        // Timer
        v_Timer_Open = new Timer(Timer.eTimerModes.Once, 1, false);
        v_Timer_Idle = new Timer(Timer.eTimerModes.Sinus, v_Amplitude, false);
        v_Timer_Idle.Restart();

        // Get components
        v_Animation2D = GetComponent<Animation2D>();
        v_BehaviorMove = GetComponent<BehaviorMove>();
        v_BehaviorMove.EnsureInitialized();
        // The wind offset starts at zero, so the first path aims exactly at the random target Y.
        v_MovementFactor = 0;

        // Reset position
        this.SetLocalX(-1000);

        // Starts the first random wait; Update launches the first path when this wait completes.
        v_Timer_Open.Play(RandomUtil.Range(ARRAY_IDLETIME), 0);
    }
    #endregion

    #region 
    private void Update() {
        // While idle, a completed wait is stopped and a path is started. If the wait is neither
        // complete nor running, a new random wait is started.
        if (!v_BehaviorMove.IsMoving()) {
            // Wait for idle timer and start moving
            if (v_Timer_Open.IsComplete()) {
                v_Timer_Open.Stop();

                mInitPath();
            } else {
                if (!v_Timer_Open.IsRunning()) {
                    v_Timer_Open.Play(RandomUtil.Range(ARRAY_IDLETIME), 0);
                }
            }
        }

        // Runs every frame, moving or not. For example, a start Y of 20 and a shaped value of 0.5
        // give 20 + 0.5 * 6 = 23.
        v_BehaviorMove.SetY(v_CurrentStartY + (v_Timer_Idle.GetShapedValue() * v_Duration));
    }
    #endregion

    #region Behaviour
    private void mInitPath() {
        // Randomize Sprite
        v_Animation2D.Refresh(true, v_SkyNames.PickRandom(), true);

        // Set target position Y
        v_CurrentTargetY = RandomUtil.Range(ARRAY_TARGETY);

        // Set start/target position X
        v_DistanceX = 160 + this.GetWidth() + 10;

        if (RandomUtil.RollChance(0.5f)) {
            v_DistanceX *= -1;
        }

        // Set position X
        this.SetLocalX(-v_DistanceX);

        // Random Y offset
        v_CurrentStartY = RandomUtil.Range(ARRAY_STARTY);

        mInitMovement();
    }

    private void mInitMovement() {
        float t_PositionY = v_CurrentTargetY;
        // For example, a target of 40 with factor 3 gives 43 moving right and 37 moving left. The
        // result is then clamped to at least 5.
        t_PositionY += v_MovementFactor * (v_DistanceX >= 0 ? 1 : -1);
        t_PositionY = Globals.ClampFloat(t_PositionY, 5.0f, 9999f);

        v_BehaviorMove.MoveTo(v_DistanceX, t_PositionY);
    }

    private float v_MovementFactor = 0;

    /// <summary>
    /// Stores the offset for later paths. It restarts the current move only when one is in
    /// progress, so the change takes effect at once.
    /// </summary>
    public void SetWindSpeed(float pData) {
        v_MovementFactor = pData;

        if (v_BehaviorMove.IsMoving()) {
            mInitMovement();
        }
    }
    #endregion
}
