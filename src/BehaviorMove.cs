/*
 * Slides a component's local position in a straight line from where it starts to a target, with
 * the fraction of the way given by a one-shot timer. Each MoveTo or MoveAtSpeed call records the
 * start, and Update then sets the position from that fraction every frame. By default it also
 * mirrors the sprite so it faces the direction of travel.
 */
using Extensions;
using UnityEngine;

public class BehaviorMove : MonoBehaviour
{
	private Timer _timer;
	
	private Vector2 _startPosition;
	
	private Vector2 _targetPosition;
	
	private bool _isMoving;
	
	private tk2dSprite _sprite;
	
	private bool _flipSprite = true;
	
	public void EnsureInitialized()
	{
		// The timer and sprite are created lazily here, so any public call can safely come before
		// the others; with no tk2dSprite, flipping is turned off.
		if (_timer == null)
		{
			_timer = new Timer(Timer.eTimerModes.Once, 1f, false);
			_sprite = GetComponent<tk2dSprite>();
			if (_sprite == null)
			{
				_flipSprite = false;
			}
		}
	}
	
	private void BeginMove(Vector2 target)
	{
		EnsureInitialized();
		_startPosition = GeneralExtensions.GetLocalPosition(this);
		_targetPosition = target;
		_isMoving = true;
	}
	
	public void MoveTo(Vector2 target, float duration)
	{
		BeginMove(target);
		_timer.Play(duration, 0f);
	}
	
	public void MoveTo(float x, float duration)
	{
		MoveTo(new Vector2(x, GeneralExtensions.GetLocalPosition(this).y), duration);
	}
	
	public void MoveAtSpeed(Vector2 target, float speed)
	{
		BeginMove(target);
		// The duration is distance divided by speed, e.g. a 6-unit move at speed 3 runs for 2
		// seconds.
		_timer.Play(Vector2.Distance(_startPosition, _targetPosition) / speed, 0f);
	}
	
	public void MoveAtSpeed(float x, float speed)
	{
		MoveAtSpeed(new Vector2(x, GeneralExtensions.GetLocalPosition(this).y), speed);
	}
	
	public void Stop()
	{
		EnsureInitialized();
		_isMoving = false;
		_timer.Pause();
	}
	
	public bool IsMoving()
	{
		return _isMoving;
	}
	
	public float GetProgress()
	{
		return _timer.GetProgress();
	}
	
	public void SetFlipSprite(bool flipSprite)
	{
		_flipSprite = flipSprite;
	}
	
	private void Update()
	{
		if (_isMoving)
		{
			GeneralExtensions.SetLocalPosition(this, Globals.Lerp(_startPosition, _targetPosition, _timer.GetProgress()));
			if (_flipSprite)
			{
				// The sprite faces left only when the target lies left of the start; a purely
				// vertical move faces right.
				_sprite.FlipX((_targetPosition.x < _startPosition.x));
			}
			// The final position is written before the flag is cleared, so the object ends exactly
			// on the target.
			if (_timer.IsComplete())
			{
				_isMoving = false;
			}
		}
	}
	
	public void SetY(float y)
	{
		// Both endpoints are moved, so a move in progress carries on along the new line without a
		// jump in x.
		_startPosition = new Vector2(_startPosition.x, y);
		_targetPosition = new Vector2(_targetPosition.x, y);
	}
}
