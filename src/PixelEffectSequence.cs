using System.Collections.Generic;
using Extensions;
using UnityEngine;

/// <summary>
/// Shows a pooled set of pixel effects at random points inside a rectangle, either one at a time on
/// a repeating timer or all at once with staggered delays. Configure must come first: it grows the
/// pool, parks every effect and creates the two timers that the other methods use. Begin starts
/// spawning, and the duration timer, if given, calls Stop. IsFinished waits until spawning has
/// ended and every effect has stopped running.
/// </summary>
public class PixelEffectSequence
{
	private float _interval;
	
	private float _minX;
	
	private float _maxX;
	
	private float _minY;
	
	private float _maxY;
	
	private List<PixelEffect> _effects;
	
	private Timer _durationTimer;
	
	private Timer _spawnTimer;
	
	private EffectProfile _profile;
	
	private bool _isActive;
	
	public void Configure(EffectProfile profile, int count, float interval, float minX, float maxX, float minY, float maxY, float z)
	{
		_profile = profile;
		_interval = interval;
		_minX = minX;
		_maxX = maxX;
		_minY = minY;
		_maxY = maxY;
		if (_effects == null)
		{
			_effects = new List<PixelEffect>();
		}
		// The pool only ever grows: a smaller count on a later call leaves the extra effects in
		// place, and they are still used.
		for (int a = _effects.Count; a < count; a++)
		{
			_effects.Add(PrefabManager.SpawnAndAttach(PrefabManager.pPrefabManagerGlobalInstance.v_Prefab_Effect).GetComponent<PixelEffect>());
		}
		for (int b = 0; b < _effects.Count; b++)
		{
			GeneralExtensions.SetLocalPosition(_effects[b], minX, minY, z);
			_effects[b].Finish();
		}
		// Each timer and its callback is created only once, so calling Configure again does not
		// register a second callback.
		if (_durationTimer == null)
		{
			_durationTimer = new Timer(Timer.eTimerModes.Once, 1f, false);
			_durationTimer.AddCallback(OnDurationElapsed);
		}
		_durationTimer.Stop();
		if (_spawnTimer == null)
		{
			_spawnTimer = new Timer(Timer.eTimerModes.Continuous, _interval, false);
			_spawnTimer.AddCallback(SpawnNext);
		}
		_spawnTimer.Stop();
	}
	
	private void OnDurationElapsed()
	{
		Stop();
	}
	
	private void SpawnNext()
	{
		// The first idle effect is reused; if every effect is still running, this tick spawns
		// nothing.
		for (int a = 0; a < _effects.Count; a++)
		{
			if (!_effects[a].IsRunning())
			{
				PlayEffect(a, 0f);
				return;
			}
		}
	}
	
	private void PlayEffect(int index, float delay = 0f)
	{
		_effects[index].PlayEffectAt(RandomUtil.RandomFloatInRange(_minX, _maxX), RandomUtil.RandomFloatInRange(_minY, _maxY), _profile, delay);
	}
	
	public void PlayAllStaggered()
	{
		for (int a = 0; a < _effects.Count; a++)
		{
			// Delays grow with the index, e.g. an interval of 0.2 gives 0, 0.2 and 0.4 seconds for
			// three effects.
			PlayEffect(a, _interval * a);
		}
		// No timed spawning is started here, so clearing the flag lets IsFinished depend only on
		// the effects themselves.
		_isActive = false;
	}
	
	public void Begin(float duration = 0f)
	{
		SpawnNext();
		_spawnTimer.Play(_interval, 0f);
		_isActive = true;
		// A duration of zero or less keeps spawning until Stop is called.
		if (duration > 0f)
		{
			_durationTimer.Play(duration, 0f);
		}
		else
		{
			_durationTimer.Stop();
		}
	}
	
	public void Stop()
	{
		_isActive = false;
		_durationTimer.Stop();
		_spawnTimer.Stop();
	}
	
	public bool IsFinished()
	{
		if (_isActive)
		{
			return false;
		}
		for (int a = 0; a < _effects.Count; a++)
		{
			if (_effects[a].IsRunning())
			{
				return false;
			}
		}
		return true;
	}
	
	public void SetCurve(EffectProfile profile)
	{
		// Only effects started after this call are given the new profile.
		_profile = profile;
	}
}
