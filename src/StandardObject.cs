/*
 * Caches the object's own 2D animation, sprite and movement components in public fields when it
 * wakes.
 */
using UnityEngine;
public class StandardObject : MonoBehaviour
{
    public Animation2D SpriteAnimation;
    public tk2dSprite Sprite;
    public BehaviorMove Movement;
    private void Awake()
    {
        SpriteAnimation = GetComponent<Animation2D>();
        Sprite = GetComponent<tk2dSprite>();
        Movement = GetComponent<BehaviorMove>();
    }
}
