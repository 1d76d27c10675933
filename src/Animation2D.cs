/*
 * Plays a frame animation on the tk2dSprite on the same object. Refresh takes a prefix from the
 * current sprite name, up to and including the last separator. BuildFrameList turns v_Frames into
 * a list of sprite ids, or, when v_Frames is empty, finds numbered sprites one after another. An
 * iterating Timer then picks which entry of that list Update shows. Most public methods call
 * Refresh first, so setup happens lazily on first use, and later calls do nothing unless a rebuild
 * is forced.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Extensions;

public class Animation2D : MonoBehaviour
{
    public bool v_HasOutline;
    public bool v_RunDuringPause;
    protected Timer FrameTimer;
    protected List<int> FrameIds;
    protected string FramePrefix;
    protected tk2dSprite Sprite;
    protected Shadow OutlineShadow;

    public string			v_Frames            = "1,2"         ;
    public float			v_Tick              = Globals.Half  ;
    public bool				v_Autostart         = true          ;
    public string			v_SpriteFrameSeparator = "_"        ;

    static private readonly string[] s_WhitelistDirectionNames = 
	{
		"Walking","Close","Ranged","Magic", "Pray"
	};

	/***************************************/
	/***************************************/
    void Start()
    {
        Refresh();
    }
	/***************************************/

	/***************************************/
    public void Refresh(bool addForceInit = false, string myspritename = "", bool addBreakOnWrongSprite = false)
    {
        // Once a sprite and a frame list exist this returns at once, so calling it every frame
        // costs little. Pass addForceInit after changing the sprite or v_Frames. A forced rebuild
        // makes a new timer and loses the playback position.
        if (!addForceInit && Sprite != null && FrameIds != null) {
            return;
        }

        Sprite = this.GetComponent<tk2dSprite>();
        if (myspritename != string.Empty) {
            Sprite.SetSprite(myspritename);
        }


        FramePrefix = Sprite.CurrentSprite.name;
        // Example: "Hero_Idle_3" with separator "_" gives "Hero_Idle_". The current sprite name
        // must contain the separator, because LastIndexOf returns -1 otherwise and Substring then
        // throws.
        FramePrefix = FramePrefix.Substring(0, FramePrefix.LastIndexOf(v_SpriteFrameSeparator)) + v_SpriteFrameSeparator;

        BuildFrameList();
        FrameTimer = new Timer(Timer.eTimerModes.Iterate, v_Tick, v_RunDuringPause);
        // The iteration count is the number of frames, because the timer's current iteration is
        // used directly as an index into FrameIds.
        FrameTimer.SetIterations(FrameIds.Count);
        if (v_Autostart) {
            FrameTimer.Restart();
        }
        if (v_HasOutline) {
            OutlineShadow = Shadow.GetOrAttach(PrefabManager.pPrefabManagerGlobalInstance.v_Prefab_Shadow, Sprite);
        }
    }
	/***************************************/

	/***************************************/
    protected void BuildFrameList()
    {
        // Each comma token is either a lowercase first letter of a whitelisted name ("w", "c",
        // "r", "m", "p") or a frame number.
        if (FrameIds == null) { FrameIds = new List<int>(); }
        FrameIds.Clear();
        if (v_Frames.Length > 0) {
            string[] frames = v_Frames.Split(',');
            for (int f = 0; f < frames.Length; f++) {
                bool go = false;
                foreach (string w in s_WhitelistDirectionNames) {
                    if (frames[f] == w.Substring(0, 1).ToLower())
					{
                        // Puts the whitelisted name in place of "Idle_" in the prefix. For
                        // example, "w" with "Hero_Idle_" looks up "Hero_Walking", with no number
                        // added. A prefix without "Idle_" is looked up unchanged.
                        FrameIds.Add(Sprite.GetSpriteIdByName(FramePrefix.Replace("Idle_", w)));
                        go = true;
                        break;
                    }
                }
                if (!go) {
                    int num = 1;
                    // TryParse writes 0 when parsing fails, so the starting value of 1 is lost. An
                    // unknown token such as "x" looks up the prefix followed by "0", and "03"
                    // looks up the prefix followed by "3".
                    int.TryParse(frames[f], out num);
                    FrameIds.Add(Sprite.GetSpriteIdByName(FramePrefix + num.ToString()));
                }
            }
        } else {
            string s = string.Empty;
            // Probes the prefix with "1", "2" and so on, and stops at the first missing name, with
            // at most 1000 names. Numbering must therefore run without gaps from 1; a gap cuts the
            // list short there.
            for (int f = 0; f < 1000; ++f) {
                s = FramePrefix + (f + 1).ToString();
                if (Sprite.CheckIfSpriteExistsByName(s)) {
                    FrameIds.Add(Sprite.GetSpriteIdByName(s));
                }
                else
					break;
            }
        }
    }
	/***************************************/

	/***************************************/
    protected virtual void Update()
    {
        // Refresh runs every frame but returns early after setup. spriteId and the outline are
        // only touched when the frame actually changes.
        Refresh();
        if (Sprite.spriteId != FrameIds[GetCurrentFrameIndex()]) {
            Sprite.spriteId = FrameIds[GetCurrentFrameIndex()];
            if (OutlineShadow != null) {
                OutlineShadow.Refresh();
            }
        }
    }
	/***************************************/

	/***************************************/
	public void SetColor(Color c)
	{
		if (Sprite == null) {
			Sprite = this.GetComponent<tk2dSprite>();
		}
		Sprite.color = c;
	}
	/***************************************/

	/***************************************/
	public void SetAlpha(float a)
	{
		if (Sprite == null) {
			Sprite = this.GetComponent<tk2dSprite>();
		}
		Sprite.SetAlpha(a);
	}
	/***************************************/

	/***************************************/
    public void ChangeSprite(string existingFrame)
    {
        if (Sprite == null) {
            Sprite = this.GetComponent<tk2dSprite>();
        }
        Sprite.SetSprite(existingFrame);

        // The new sprite is set first so that the forced Refresh takes its prefix and frames from
        // the new name.
        Refresh(true);
    }
	/***************************************/

	/***************************************/
    public virtual void Stop()
    {
		// Shows the first frame and pauses the timer rather than resetting it.
		Refresh(false);
        Sprite.spriteId = FrameIds[0];
        FrameTimer.Pause();
    }
	/***************************************/

	/***************************************/
	/***************************************/
	public void ResetFrame()
	{
		Sprite.spriteId = FrameIds[0];
	}
	/***************************************/

	/***************************************/
    public virtual void Play()
    {
        Refresh();
        Sprite.spriteId = FrameIds[0];
        // Play uses Iterate mode, while PlayOnce uses IterateOnce. Unlike PlayOnce, it also jumps
        // to the first frame at once.
        FrameTimer.SetMode(Timer.eTimerModes.Iterate, 1);
        FrameTimer.Play(v_Tick, 0f);
    }
	/***************************************/

	/***************************************/
	public void PlayOnce()
	{
        Refresh();
        FrameTimer.SetMode(Timer.eTimerModes.IterateOnce, 1);
        FrameTimer.Play(v_Tick, 0f);
	}
	/***************************************/

	/***************************************/
    public void ReverseFrames()
    {
        string[] frames = v_Frames.Split(',');
        v_Frames = string.Empty;
        // Example: "1,2,3" builds "3,2,1," and the last comma is then cut off. An empty v_Frames
        // becomes "," and then empty again, so it keeps the automatic numbered search.
        for (int f = frames.Length - 1; f >= 0; --f) {
            v_Frames += frames[f] + ",";
        }
        v_Frames = v_Frames.Substring(0, v_Frames.Length - 1);
        Refresh(true);
    }
	/***************************************/

	/***************************************/
    public virtual bool IsPlaying()
    {
        return FrameTimer.IsRunning();
    }
	/***************************************/

	/***************************************/
	/***************************************/
    public void FlipX(bool b)
    {
        Sprite.FlipX(b);     
    }
	/***************************************/

	/***************************************/
	/***************************************/
    public bool IsFlippedX()
    {
        return Sprite.IsFlippedX();
    }
	/***************************************/

	/***************************************/
	/***************************************/
    public string GetFramePrefix()
    {
        return FramePrefix;
    }
	/***************************************/

	/***************************************/
	/***************************************/
    public tk2dSprite GetSprite()
    {
        return Sprite;
    }
	/***************************************/


	/***************************************/
	/***************************************/
    public int GetCurrentFrameIndex()
	{
		// Calls Refresh so that this works even before Start has run.
		Refresh();
		return FrameTimer.GetCurrentIteration();
	}
	/***************************************/	
}
