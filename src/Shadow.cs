/*
 * Draws a sprite's shadow as translucent black copies of the sprite that follow its sprite id.
 * GetOrAttach returns an existing main shadow found by name, or else builds one main copy and
 * moves three more copies under it. Each copy keeps its own offset, and Update mirrors its x
 * offset when the source flips. Refresh forces that repositioning on a shadow and all of its
 * children.
 */
using UnityEngine;
using System.Collections.Generic;

public class Shadow : MonoBehaviour {
    #region Variables, Public



    public static readonly string ShadowName = "Shadow";
    public static readonly string AnimatedShadowName = "ShadowAnimated";




    #endregion



    #region Variables, Private



    private tk2dSprite p_Shadow;
    private tk2dSprite p_ObjectToShadow;
    private float p_OffsetX;
    private float p_OffsetY;
    private bool p_FlippedX;




    /// <summary>
    /// Filled by AddChild; only the main shadow built by GetOrAttach gets entries, and Refresh
    /// walks them.
    /// </summary>
    private List<Shadow> p_Shadows;

    private static float p_ShadowDepth = 1f;



    #endregion



    #region Variables, Behind The Scenes

    private static float pTransparency = 0.5f;

    #endregion



    #region Methods, Static



    public static Shadow CreateShadow(GameObject prefab, tk2dSprite objectToShadow, float pOffsetX, float pOffsetY) {
        GameObject instance = (GameObject)GameObject.Instantiate(prefab);
        Shadow shadow = instance.GetComponent<Shadow>();
        // Main and child copies all get this name; GetOrAttach looks for it under the source's
        // transform.
        shadow.name = Shadow.AnimatedShadowName;
        shadow.Init(objectToShadow, pOffsetX, pOffsetY);
        return shadow;
    }

    public static Shadow GetOrAttach(GameObject prefab, tk2dSprite objectToShadow) {
        Transform existing = objectToShadow.transform.FindChild(Shadow.AnimatedShadowName);
        if (existing != null) {
            return existing.GetComponent<Shadow>();
        }

        // The main copy is placed at offset (1, 0); the other three copies are created with their
        // own offsets and then reparented under it by AddChild.
        Shadow mainShadow = Shadow.CreateShadow(prefab, objectToShadow, 1f, 0f);
        Shadow childShadow = Shadow.CreateShadow(prefab, objectToShadow, -2f, 0f);
        mainShadow.AddChild(childShadow);
        childShadow = Shadow.CreateShadow(prefab, objectToShadow, -1f, 1f);
        mainShadow.AddChild(childShadow);
        childShadow = Shadow.CreateShadow(prefab, objectToShadow, -1f, -1f);
        mainShadow.AddChild(childShadow);

        mainShadow.Refresh();
        return mainShadow;
    }



    #endregion



    #region Methods, Private



    private void Init(tk2dSprite objectToShadow, float pOffsetX, float pOffsetY) {
        p_Shadows = new List<Shadow>();

        p_Shadow = GetComponent<tk2dSprite>();
        p_ObjectToShadow = objectToShadow;
        // Stored as the opposite of the source's flip, so the next Update sees a difference and
        // places the copy.
        p_FlippedX = !p_ObjectToShadow.IsFlippedX();
        p_OffsetX = pOffsetX;
        p_OffsetY = pOffsetY;

        Extensions.GeneralExtensions.SetParent(this, p_ObjectToShadow);
        Extensions.GeneralExtensions.SetLocalPosition(this, p_OffsetX, p_OffsetY, Shadow.p_ShadowDepth);

        p_Shadow.SetSprite(p_ObjectToShadow.Collection, p_ObjectToShadow.spriteId);
        // The colour is always black; alpha is half of GameSession's default ratio.
        p_Shadow.color = new Color(0f, 0f, 0f, GameSession.GetDefaultRatio() * Shadow.pTransparency);
    }

    private void AddChild(Shadow shadow) {
        p_Shadows.Add(shadow);
        Extensions.GeneralExtensions.SetParent(shadow, this);
    }

    #endregion



    #region Methods, Runtime



    private void Update() {
        if (p_Shadow.spriteId != p_ObjectToShadow.spriteId) {
            p_Shadow.spriteId = p_ObjectToShadow.spriteId;
        }
        // A flipped source negates the x offset, so the main copy's 1 becomes -1.
        if (p_ObjectToShadow.IsFlippedX() != p_FlippedX) {
            if (p_ObjectToShadow.IsFlippedX()) {
                Extensions.GeneralExtensions.SetLocalPosition(this, -p_OffsetX, p_OffsetY, Shadow.p_ShadowDepth);
            }
            else {
                Extensions.GeneralExtensions.SetLocalPosition(this, p_OffsetX, p_OffsetY, Shadow.p_ShadowDepth);
            }
            p_FlippedX = p_ObjectToShadow.IsFlippedX();
        }
    }

    public void Refresh() {
        // Inverting the stored flip makes Update reposition the copy even when nothing changed.
        p_FlippedX = !p_ObjectToShadow.IsFlippedX();
        this.Update();

        for (int ii = 0; ii < p_Shadows.Count; ii++) {
            p_Shadows[ii].Refresh();
        }
    }

    #endregion
}
