/*
 * Scrolls a sprite sideways with wrapping every 320 units. When the speed is not zero, Initialize
 * adds one copy, and SynchPositionX keeps that copy 320 units behind the direction of travel.
 * Update moves the offset by speed times time only after Initialize, only while Globals.pPause is
 * off, and only between Pause and Resume.
 */
using UnityEngine;
using System.Collections.Generic;
using Extensions;

public class CloudLayer : MonoBehaviour
{
    public tk2dSprite v_Sprite;
    float m_OffsetX;
    float m_Speed;
    bool m_Initialized;

    List<tk2dSprite> m_Sprites;

	/***************************************/
	/***************************************/
	/***************************************/
    public void Initialize(float sx, string s = "")
    {
        m_Speed = sx;
        m_OffsetX = 0;
        if (s != string.Empty) {
            int id = v_Sprite.GetSpriteIdByName(s);
            v_Sprite.spriteId = id;
            v_Sprite.spriteId = id;
        }
        m_Sprites = new List<tk2dSprite>();
        m_Sprites.Add(v_Sprite);
        // A still layer needs no copy, so only one sprite is used then.
        if (m_Speed != 0) {
            tk2dSprite mSimulate = (GameObject.Instantiate((v_Sprite as Component).gameObject) as GameObject).GetComponent<tk2dSprite>();
            (mSimulate as Component).SetParent(transform as Component);
            (mSimulate as Component).SetLocalPosition((v_Sprite as Component).GetLocalPosition());
            m_Sprites.Add(mSimulate);
        }
        SynchPositionX();
        m_Initialized = true;
    }
	/***************************************/

	/***************************************/
    void Update()
    {
        if ((m_Initialized) && (!Globals.pPause)) {
            m_OffsetX += m_Speed * Time.smoothDeltaTime;
            // Example at positive speed: when the offset reaches 320 the copy sits at 0. Resetting
            // to 0 puts the first sprite there, and the copy moves to -320, so the jump cannot be
            // seen.
            if (Mathf.Abs(m_OffsetX) >= 320) {
                m_OffsetX = 0;
            }
            SynchPositionX();
        }
    }
	/***************************************/

	/***************************************/
    void SynchPositionX()
    {
        m_Sprites[0].SetLocalX(m_OffsetX);
        if (m_Sprites.Count > 1) {
            // The copy is placed at -320 when the speed is zero or more and at +320 when it is
            // below zero.
            m_Sprites[1].SetLocalX(m_OffsetX + (m_Speed >= 0 ? -1 : 1) * 320);
        }
    }
	/***************************************/

	/***************************************/
    public void Resume()
    {
        m_Initialized = true;
    }
	/***************************************/

	/***************************************/
    public void Pause()
    {
        m_Initialized = false;
    }
	/***************************************/

	/***************************************/
    public void SetOffset(float ox)
    {
        m_OffsetX = ox;
        if (Mathf.Abs(m_OffsetX) >= 320) {
            // One span of 320 is removed and the sign is kept. For example, 350 becomes 30 and
            // -400 becomes -80, but 700 only becomes 380.
            m_OffsetX -= Mathf.Sign(m_OffsetX) * 320;
        }
        m_OffsetX = Globals.RoundToNearest(m_OffsetX);
        SynchPositionX();
    }
	/***************************************/
}
