/*
 * Drives a character's sprite animation by flipping between an animation's frame and the Idle1
 * frame on a timer. PlayAnimation picks the timer mode and frame length, and Update reads the
 * timer each frame to choose which frame to show. Facing is stored only as the sprite's horizontal
 * flip. Initialize must run before Update or any other call, because each of them uses the timer
 * or sprite it creates.
 */
using UnityEngine;

public class BehaviorAnimation : MonoBehaviour
{
	private Character _character;
	
	private tk2dSprite _sprite;
	
	private Timer _timer;
	
	private BehaviorAnimation.eAnimations _currentAnimation;
	
	public BehaviorAnimation()
	{
	}
	
	private static readonly float OnceFrameLength = 0.5f;
	
	private static readonly float WalkingFrameLength = Globals.Quarter;
	
	private static readonly float DefaultFrameLength = Globals.Half;
	
	public void Initialize()
	{
		// Assigned through the Character type, so CharacterHero must derive from Character; a
		// GameObject without one leaves this null and PlayFrame would fail.
		_character = GetComponent<CharacterHero>();
		_sprite = GetComponent<tk2dSprite>();
		_timer = new Timer(Timer.eTimerModes.Toggle, 1f, false);
		_currentAnimation = BehaviorAnimation.eAnimations.LoopStanding;
		Stop();
	}
	
	private void Update()
	{
		// A paused or finished timer leaves whatever frame was last shown, which is Idle1 after
		// Stop.
		if (_timer.IsRunning())
		{
			// The forward half of each toggle shows the animation's own frame and the other half
			// shows Idle1, giving a two-frame flip.
			if (_timer.IsForward())
			{
				switch (_currentAnimation)
				{
					case eAnimations.LoopStanding:
					{
						PlayFrame(Character.eAnimationFrames.Idle2);
						break;
					}
					case eAnimations.LoopWalking:
					{
						PlayFrame(Character.eAnimationFrames.Walking);
						break;
					}
					case eAnimations.LoopPraying:
					{
						PlayFrame(Character.eAnimationFrames.Pray);
						break;
					}
					case eAnimations.OnceMelee:
					{
						PlayFrame(Character.eAnimationFrames.AttackMelee);
						break;
					}
					case eAnimations.OnceRanged:
					{
						PlayFrame(Character.eAnimationFrames.AttackRanged);
						break;
					}
					case eAnimations.OnceMagic:
					{
						PlayFrame(Character.eAnimationFrames.Magic);
						break;
					}
					case eAnimations.OncePray:
					{
						PlayFrame(Character.eAnimationFrames.Pray);
						break;
					}
				}
			}
			else
			{
				PlayFrame(Character.eAnimationFrames.Idle1);
			}
		}
	}
	
	public void SetFacing(eDirections direction)
	{
		_sprite.FlipX(direction == eDirections.Left);
	}
	
	public eDirections GetFacing()
	{
		return _sprite.IsFlippedX() ? eDirections.Left : eDirections.Right;
	}
	
	public void Stop()
	{
		_timer.Pause();
		PlayFrame(Character.eAnimationFrames.Idle1);
	}
	
	/// <summary>
	/// A frameLength of zero or less (the default -1) falls back to the per-animation lengths
	/// below; repeatCount is only used by the one-shot animations.
	/// </summary>
	public void PlayAnimation(BehaviorAnimation.eAnimations animation, int repeatCount = 1, float frameLength = -1f)
	{
		// Asking again for the looping animation that is already running is ignored, so calling
		// this every frame (for example, while walking) does not restart the flip.
		if (_timer.IsRunning() && _currentAnimation == animation && IsLooping())
		{
			return;
		}
		_currentAnimation = animation;
		if (IsLooping())
		{
			_timer.SetMode(Timer.eTimerModes.Toggle, 1);
		}
		else
		{
			// One-shot animations count down their repeats, so IsPlaying turns false once the
			// timer stops running.
			_timer.SetMode(Timer.eTimerModes.ToggleCountdown, repeatCount);
		}
		if (frameLength > 0f)
		{
			_timer.Play(frameLength, 0f);
		}
		else
		{
			switch (_currentAnimation)
			{
				case eAnimations.LoopStanding:
				{
					_timer.Play(DefaultFrameLength, 0f);
					break;
				}
				case eAnimations.LoopWalking:
				{
					_timer.Play(WalkingFrameLength, 0f);
					break;
				}
				case eAnimations.LoopPraying:
				{
					_timer.Play(DefaultFrameLength, 0f);
					break;
				}
				default:
				{
					_timer.Play(OnceFrameLength, 0f);
					break;
				}
			}
		}
	}
	
	private void PlayFrame(Character.eAnimationFrames frame)
	{
		// Frames are skipped for a dead character, so a later Update cannot replace whatever frame
		// it was left on.
		if (_character.IsAlive())
		{
			_character.PlayFrame(frame, false);
		}
	}
	
	public bool IsPlaying()
	{
		return _timer.IsRunning();
	}
	
	private bool IsLooping()
	{
		return _currentAnimation == eAnimations.LoopStanding || _currentAnimation == eAnimations.LoopWalking || _currentAnimation == eAnimations.LoopPraying;
	}
	
	public enum eAnimations
	{
		LoopStanding = 0,
		LoopWalking = 1,
		LoopPraying = 2,
		OnceMelee = 3,
		OnceRanged = 4,
		OnceMagic = 5,
		OncePray = 6
	}
}
