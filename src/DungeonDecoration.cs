/*
 * Builds the current dungeon's background and decorations from its DungeonInfo. It sets two
 * background sprites by zone ID, then instantiates ceiling, floor and wall decoration prefabs
 * under the container. It also creates cloud layer prefabs, whose settings are parsed from label
 * strings. Every decoration is refreshed with one shared toggle timer. Nothing appears until
 * InitDungeonDecorations is called, and Update does nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using Extensions;

public class DungeonDecoration : MonoBehaviour {

    #region Private Static Var
    private const float v_DecorationMaxX = 30;
    private const float v_DecorationMinX = -30;
    private const float v_DecorationZ = 0;

    private const float v_DecorationTick = 0.75f;

    private const int v_MaxCeiling = 3;
    private const int v_MaxWall = 2;
    private const int v_MaxFloor = 3;

    // CONSTANTS - CLOUDLAYERS
    private const float v_CloudFrontZ = -10f;
    private const float v_CloudNormalZ = -3f;

    // CONSTANTS - DEPTH
    private const float v_WallDepth = -5f;
    private const float v_DecorationDepth = -8f;
    #endregion

    #region Public Var
    // PUBLIC - COMPONENTS
    public tk2dSprite v_DungeonBackground;
    public tk2dSprite v_DungeonBackgroundFloor;
    public GameObject v_Container_Decoration;
    public GameObject v_Prefab_Decoration;
    public GameObject v_Prefab_CloudLayer;
    #endregion

    #region Private Var
    // PRIVATE - TIMER
    private Timer v_Timer_Toggle;

    // PRIVATE - LISTS
    private List<Animation2DSync> v_Decorations;
    #endregion

    #region Private Static Var
    private readonly char v_FS = '[';
    private readonly char v_FE = ']';
    #endregion

    #region Init
    public void InitDungeonDecorations() {
        // Get dungeon config
        DungeonInfo t_Config = GameSession.GetCurrentDungeonInfo();
        string t_ZoneID = t_Config.Dungeon.ToString();

        // Background/Backgorund Floor
        v_DungeonBackground.SetSprite("Background_" + t_ZoneID);
        v_DungeonBackgroundFloor.SetSprite("Background_Floor_" + t_ZoneID);

        // Timer
        v_Timer_Toggle = new Timer(Timer.eTimerModes.Toggle, v_DecorationTick, false);
        v_Timer_Toggle.Restart();

        // Decorations
        v_Decorations = new List<Animation2DSync>();

        // Decorations are spread over a horizontal span that starts at -160 and is 320 units wide.
        string t_Prefix = t_ZoneID + "_";
        float t_MinX = -160;
        float t_SegmentWidth;

        // Ceilings
        t_SegmentWidth = 320f / 3;

        // The span is split into three segments of about 106.67. Each ceiling piece gets a random
        // X in its own segment, inset by half its width. For example, with i = 1 and a width of
        // 20, the range is -43.33 to 43.33. An empty label list adds no ceilings.
        if (t_Config.PrimaryLabels.Count > 0) {
            for (int i = 0; i < v_MaxCeiling; i++) {
                Animation2DSync t_Deco = (Instantiate(v_Prefab_Decoration) as GameObject).GetComponent<Animation2DSync>();
                t_Deco.Refresh(v_Timer_Toggle, "Ceiling_" + t_Prefix + t_Config.PrimaryLabels.PickRandom(), null);

                v_Decorations.Add(t_Deco);

                t_Deco.SetParent(v_Container_Decoration);
                t_Deco.SetLocalPosition(RandomUtil.Range(t_MinX + (t_SegmentWidth * i) + (t_Deco.GetWidth() * 0.5f), t_MinX + (t_SegmentWidth * (i + 1)) - (t_Deco.GetWidth() * 0.5f)), v_DecorationMaxX, v_DecorationDepth);
            }
        }

        // Floors
        t_SegmentWidth = 320f / 3;

        if (t_Config.SecondaryLabels.Count > 0) {
            for (int i = 0; i < v_MaxFloor; i++) {
                Animation2DSync t_Deco = (Instantiate(v_Prefab_Decoration) as GameObject).GetComponent<Animation2DSync>();
                t_Deco.Refresh(v_Timer_Toggle, "Floor_" + t_Prefix + t_Config.SecondaryLabels.PickRandom(), null);

                v_Decorations.Add(t_Deco);

                t_Deco.SetParent(v_Container_Decoration);
                // Floors use v_DecorationMinX, -30, as their Y, while ceilings use
                // v_DecorationMaxX, 30. Both sit at depth -8.
                t_Deco.SetLocalPosition(RandomUtil.Range(t_MinX + (t_SegmentWidth * i) + (t_Deco.GetWidth() * 0.5f), t_MinX + (t_SegmentWidth * (i + 1)) - (t_Deco.GetWidth() * 0.5f)), v_DecorationMinX, v_DecorationDepth);
            }
        }

        // Walls
        t_SegmentWidth = 160;

        if (t_Config.TertiaryLabels.Count > 0) {
            for (int i = 0; i < v_MaxWall; i++) {
                Animation2DSync t_Deco = (Instantiate(v_Prefab_Decoration) as GameObject).GetComponent<Animation2DSync>();
                t_Deco.Refresh(v_Timer_Toggle, "Wall_" + t_Prefix + t_Config.TertiaryLabels.PickRandom(), null);

                v_Decorations.Add(t_Deco);

                t_Deco.SetParent(v_Container_Decoration);
                // X is -160 + 320 * Offsets[i], so an offset of 0.25 gives -80. Offsets needs an
                // entry for each of the two walls.
                t_Deco.SetLocalPosition(-160 + (320 * t_Config.Offsets[i]), v_DecorationZ, v_WallDepth);
            }
        }

        // Cloud Layers
        for (int i = 0; i < t_Config.QuaternaryLabels.Count; i++) {
            string t_Layer = t_Config.QuaternaryLabels[i];

            // Each label reads as Direction[a][b][c]. Splitting on '[' gives the direction first,
            // then each later piece is cut at ']'. For example, "Left[2][50][3]" yields "Left",
            // "2", "50" and "3". int.Parse throws if any of these is not an integer.
            string t_Direction = t_Layer.Split(v_FS)[0];
            string t_Speed = t_Layer.Split(v_FS)[1].Split(v_FE)[0];
            string t_Alpha = t_Layer.Split(v_FS)[2].Split(v_FE)[0];
            string t_Tint = t_Layer.Split(v_FS)[3].Split(v_FE)[0];

            // A label containing "FRONT" gets Z -10. Any other label gets -3 + 2 * i, so the layer
            // at index 2 gets 1.
            float t_Z = t_Layer.Contains("FRONT") ? v_CloudFrontZ : v_CloudNormalZ + 2f * i;

            CloudLayer t_Deco = (Instantiate(v_Prefab_CloudLayer) as GameObject).GetComponent<CloudLayer>();
            t_Deco.SetParent(v_Container_Decoration);
            // The parsed speed and alpha values are passed as they are, as the layer's local X and
            // Y.
            t_Deco.SetLocalPosition(int.Parse(t_Speed), int.Parse(t_Alpha), t_Z);
            t_Deco.Initialize(int.Parse(t_Tint), "Layer_" + t_Prefix + t_Direction);
        }
    }
    #endregion

    #region Mono
    private void Update() {
    }
    #endregion
}
