/*
 * Moves a sprite's renderer onto a custom material after copying the sprite's texture into it and
 * passing the shader the sprite's UV extent per unit of rendered size, plus its width and height.
 * Start does this once when a tk2dSprite is present, and Update puts the material back whenever
 * the renderer holds a different one.
 */
using UnityEngine;

public class ShaderCustom : MonoBehaviour {
    #region Variables



    public Material v_Material;




    #endregion



    #region Methods, Runtime



    private void Start() {
        tk2dSprite sprite = GetComponent<tk2dSprite>();
        if (sprite == null) {
            return;
        }

        v_Material.SetTexture("_MainTex", renderer.material.GetTexture("_MainTex"));

        // The start values lie outside the 0 to 1 UV range, so the first vertex replaces them.
        Vector2 uvMin = new Vector2(10f, 10f);
        Vector2 uvMax = new Vector2(-10f, -10f);
        for (int ii = 0; ii < sprite.CurrentSprite.uvs.Length; ii++) {
            uvMin.x = Mathf.Min(uvMin.x, sprite.CurrentSprite.uvs[ii].x);
            uvMin.y = Mathf.Min(uvMin.y, sprite.CurrentSprite.uvs[ii].y);

            uvMax.x = Mathf.Max(uvMax.x, sprite.CurrentSprite.uvs[ii].x);
            uvMax.y = Mathf.Max(uvMax.y, sprite.CurrentSprite.uvs[ii].y);
        }
        Vector2 uvSize = new Vector2(uvMax.x - uvMin.x, uvMax.y - uvMin.y);

        // Example: a sprite spanning 0.25 of the texture width and drawn 32 units wide gives 0.25
        // / 32 = 0.0078125.
        v_Material.SetVector("v_UVOffsetPerPixel", new Vector2(uvSize.x / renderer.bounds.size.x, uvSize.y / renderer.bounds.size.y));
        v_Material.SetFloat("v_ObjectWidth", renderer.bounds.size.x);
        v_Material.SetFloat("v_ObjectHeight", renderer.bounds.size.y);

        renderer.material = v_Material;
    }

    private void Update() {
        if (renderer.material != v_Material) {
            renderer.material = v_Material;
        }
    }

    #endregion
}
