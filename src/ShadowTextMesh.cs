/*
 * Gives a tk2dTextMesh a shadow made of black clones of its own object, parented to it. Shadow
 * mode 1 adds one clone offset down and right; mode 2 adds eight clones, one on every neighbouring
 * offset. Attach switches a mesh to mode 1 and builds the shadow once. Update copies the text and
 * visible character count to the clones when they change, and Destroy removes the clones.
 */
using UnityEngine;





public class ShadowTextMesh 
{
    
    

    private tk2dTextMesh p_TextMesh;
    private tk2dTextMesh[] p_Shadows;

    private static readonly float p_OffsetIndie = 1f;

    

    public ShadowTextMesh(tk2dTextMesh textMesh) 
    {
        // The static lock is raised before any clone is made and lowered only after all clones are
        // set up.
        tk2dTextMesh.pShadowUpdateLocked = true;
        p_TextMesh = textMesh;
        
        // Other mode values leave p_Shadows null.
        if (textMesh._shadowMode == 1) {
            p_Shadows = new tk2dTextMesh[1];
            // Cloning copies the source's whole object, including its shadow mode, so SetupShadow
            // sets each clone's mode to 0.
            p_Shadows[0] = ((GameObject)GameObject.Instantiate(textMesh.gameObject)).GetComponent<tk2dTextMesh>();
            SetupShadow(p_Shadows[0]);

            Extensions.GeneralExtensions.SetLocalPosition(p_Shadows[0], p_OffsetIndie, -p_OffsetIndie);
        }

        if (textMesh._shadowMode == 2) {
            p_Shadows = new tk2dTextMesh[8];
            for (int ii = 0; ii < p_Shadows.Length; ii++) {
                p_Shadows[ii] = ((GameObject)GameObject.Instantiate(textMesh.gameObject)).GetComponent<tk2dTextMesh>();
            }
            for (int ii = 0; ii < p_Shadows.Length; ii++) {
                SetupShadow(p_Shadows[ii]);
            }
            // One unit along each axis and each diagonal: right, left, up, down, then the four
            // corners.
            Extensions.GeneralExtensions.SetLocalPosition(p_Shadows[0], p_OffsetIndie, 0f);
            Extensions.GeneralExtensions.SetLocalPosition(p_Shadows[1], -p_OffsetIndie, 0f);
            Extensions.GeneralExtensions.SetLocalPosition(p_Shadows[2], 0f, p_OffsetIndie);
            Extensions.GeneralExtensions.SetLocalPosition(p_Shadows[3], 0f, -p_OffsetIndie);
            Extensions.GeneralExtensions.SetLocalPosition(p_Shadows[4], p_OffsetIndie, p_OffsetIndie);
            Extensions.GeneralExtensions.SetLocalPosition(p_Shadows[5], -p_OffsetIndie, -p_OffsetIndie);
            Extensions.GeneralExtensions.SetLocalPosition(p_Shadows[6], p_OffsetIndie, -p_OffsetIndie);
            Extensions.GeneralExtensions.SetLocalPosition(p_Shadows[7], -p_OffsetIndie, p_OffsetIndie);
        }

        tk2dTextMesh.pShadowUpdateLocked = false;
    }

    public static void Attach(tk2dTextMesh textMesh) {
        // The mode is set on every call, but only the first call builds a shadow and commits the
        // source.
        textMesh._shadowMode = 1;
        if (textMesh.pShadow == null) {
            textMesh.pShadow = new ShadowTextMesh(textMesh);
            textMesh.Commit();
        }
    }

    private void SetupShadow(tk2dTextMesh shadow) 
    {
        shadow._shadowMode = 0;
        shadow.name = Shadow.ShadowName;
        Extensions.GeneralExtensions.SetParent(shadow, p_TextMesh);

        Extensions.GeneralExtensions.SetLocalPosition(shadow, 0f, 0f, 1f);

        shadow.color = Color.black;
        shadow.Commit();
    }

    public void Update() 
    {
        // All clones are updated together, so the first stands for the rest; matching text and
        // visible count mean there is nothing to do.
        if (p_TextMesh.text == p_Shadows[0].text && p_TextMesh.pVisibleCharCount == p_Shadows[0].pVisibleCharCount) {
            return;
        }

        for (int ii = 0; ii < p_Shadows.Length; ii++) {
            p_Shadows[ii].SetText(p_TextMesh.text);
            p_Shadows[ii].pVisibleCharCount = p_TextMesh.pVisibleCharCount;
        }
    }

    public void Destroy() {
        // p_Shadows is set to null after the loop, so a second call skips the destruction.
        if (p_Shadows != null) {
            for (int ii = 0; ii < p_Shadows.Length; ii++) {
                GameObject.Destroy(p_Shadows[ii].gameObject);
            }
            p_Shadows = null;
        }
        p_TextMesh = null;
    }
}
