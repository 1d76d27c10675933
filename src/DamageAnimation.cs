using UnityEngine;

public class DamageAnimation : MonoBehaviour {
	
	/// <summary>
	/// Text colours: red marks damage and failed actions, green marks heals, and cyan, yellow and
	/// magenta mark strong, weak and absorbed element relations.
	/// </summary>
	readonly private static Color ColorRed = new Color(1.0f, 0.0f, 0.0f);
	readonly private static Color ColorGreen = new Color(0.0f, 1.0f, 0.0f);
	readonly private static Color ColorCyan = new Color(0.0f, 1.0f, 1.0f);
	readonly private static Color ColorYellow = new Color(1.0f, 1.0f, 0.0f);
	readonly private static Color ColorMagenta = new Color(1.0f, 0.0f, 1.0f);

	/// <summary>
	/// Impact profile played through the optional PixelEffect when a player-faction target takes
	/// damage.
	/// </summary>
	readonly private static EffectProfile OFFENSIVE_IMPACT = new EffectProfile(EffectTypes.eEffectTypesImpact.Blood, EffectTypes.eEffectSounds.HeroGetDamage, EffectTypes.eEffectTypesProjectile.None, EffectTypes.eEffectSounds.None, -1.0f);


	/// <summary>
	/// Idle hides the popup, Animating shakes the target, and Showing runs the number popup through
	/// its timed phases.
	/// </summary>
	private enum AnimationState
	{
		Idle,
		Animating,
		Showing,
	};

	public Transform v_Container;
	public tk2dTextMesh v_TextDamageNumber;
	public tk2dTextMesh v_TextDamageInfo;

	/// <summary>
	/// Set true once the result text is shown, before the popup has finished; IsAnimating stays
	/// true until the popup hides.
	/// </summary>
	public bool IsFinished;

	private Character mTargetCharacter;
	private AnimationState mState;

	/// <summary>
	/// One timer serves both the shake step interval and each popup phase, and each state restarts
	/// it with its own duration.
	/// </summary>
	private Timer mHurtTimer;

	/// <summary>
	/// Counts shake steps while Animating and holds the popup phase index (0 to 2) while Showing.
	/// </summary>
	private int mShakeCounter;
	private bool mShakeOn;
	private EffectResult mDamageMessage;

	void Start()
	{
		Extensions.GeneralExtensions.Deactivate(this.v_Container);
	}

	/// <summary>
	/// Must run before ShowDamage or UpdateAnimation, because it sets the target and creates the
	/// timer that both use.
	/// </summary>
	public void Setup(Character character)
	{
		mState = AnimationState.Idle;
		mTargetCharacter = character;

		Extensions.GeneralExtensions.Deactivate(this.v_Container);
		Extensions.GeneralExtensions.SetLocalZ(this.v_Container, -7.0f);
	
		mHurtTimer = new Timer(Timer.eTimerModes.Once, 1.0f, false);
		mShakeCounter = 0;
		IsFinished = false;
	}
	
	/// <summary>
	/// Call once per frame; nothing moves while Globals.pPause is set.
	/// </summary>
	public void UpdateAnimation()
	{
		if (Globals.pPause) return;

		// Only the sign of the x scale follows the target's flip; its size is kept.
		v_Container.transform.localScale = new Vector3(
			(mTargetCharacter.IsFlippedX() ? -1.0f : 1.0f) * Mathf.Abs(v_Container.transform.localScale.x),
			v_Container.transform.localScale.y,
			v_Container.transform.localScale.z
		);

		switch(mState)
		{
		case AnimationState.Animating:
			if (mHurtTimer.IsComplete()) {
				// Each 0.035 s step moves the target 3 units either side of the x stored in
				// Opacity, starting positive. From a base of 100 the steps give 103, 97, 103, 97,
				// 103, 97, then the target returns to 100.
				if (mShakeCounter < 6) {
					Extensions.GeneralExtensions.SetLocalX(mTargetCharacter, mTargetCharacter.Opacity + 3.0f*(mShakeOn ? 1.0f : -1.0f));

					// Keeps a hero's bubble aligned with the shaken position.
					if (mTargetCharacter.IsPlayer())
						((CharacterHero)mTargetCharacter).UpdateBubblePosition(mTargetCharacter.Opacity);


					mShakeOn = !mShakeOn;
					mShakeCounter++;

					mHurtTimer.Restart();
				}
				else {
					// After six steps, the target is put back at its stored x before the result
					// text shows.
					Extensions.GeneralExtensions.SetLocalX(mTargetCharacter, mTargetCharacter.Opacity);

					if (mTargetCharacter.IsPlayer())
						((CharacterHero)mTargetCharacter).UpdateBubblePosition(mTargetCharacter.Opacity);


					SetAnimationResult();
				}
			}
			break;
		case AnimationState.Showing:
			// Each phase uses sin(progress·π), which rises from 0 to 1 and back to 0, so the popup
			// lifts and lands back at y=26. Phase 0 peaks at y=36 over 0.3 s, phase 1 peaks at
			// y=30 over 0.2 s, and phase 2 holds for 0.6 s before hiding.
			switch(mShakeCounter)
			{
			case 0:
				Extensions.GeneralExtensions.SetLocalY(v_Container, 26.0f + 10.0f*Mathf.Sin(mHurtTimer.GetProgress()*Mathf.PI));

				if (mHurtTimer.IsComplete()) {
					mShakeCounter = 1;
					mHurtTimer.Play(0.2f, 0.0f);
				}
				break;
			case 1:
				Extensions.GeneralExtensions.SetLocalY(v_Container, 26.0f + 4.0f*Mathf.Sin(mHurtTimer.GetProgress()*Mathf.PI));

				if (mHurtTimer.IsComplete()) {
					mShakeCounter = 2;
					mHurtTimer.Play(0.6f, 0.0f);
				}
				break;
			case 2:
				if (mHurtTimer.IsComplete()) {
					SetAnimationIdle();
				}
				break;
			}
			break;
		}
	}

	/// <summary>
	/// Only successful damage with a value of zero or more shakes the target first. Heals,
	/// no-display results and failures show their result at once.
	/// </summary>
	public void ShowDamage(EffectResult _damageMessage, PixelEffect pixelEffect = null)
	{
		mDamageMessage = _damageMessage;
		IsFinished = false;

		if (mDamageMessage.DisplayMode == EffectResult.eNumberDisplayModes.Damage && mDamageMessage.Value >= 0 && mDamageMessage.Outcome == EffectResult.eOutcomeModes.Success) {
			SetAnimationHP_Bar();
		
			switch(mTargetCharacter.GetFaction())
			{
			case Character.Faction.Player:
				if (pixelEffect != null) {
					pixelEffect.PlayEffect(Extensions.GeneralExtensions.GetLocalPosition(mTargetCharacter).x,
						Extensions.GeneralExtensions.GetLocalPosition(mTargetCharacter).x,
						OFFENSIVE_IMPACT,
						0.0f,
						eElements.Neutral);
				}
				break;
			case Character.Faction.Enemy:
				ScreenBase.AudioControlInstance.PlaySoundEffect(EffectTypes.eEffectSounds.EnemyGetDamage, false);
				break;
			}
		}
		else {
			if (mDamageMessage.Outcome != EffectResult.eOutcomeModes.Success) {
				ScreenBase.AudioControlInstance.PlaySoundEffect(EffectTypes.eEffectSounds.Fail, false);
			}
			
			SetAnimationResult();
		}
	}

	private void SetAnimationHP_Bar()
	{
		mState = AnimationState.Animating;

		// Opacity stores the target's resting x so the shake can offset from it and restore it
		// afterwards.
		mTargetCharacter.Opacity = Extensions.GeneralExtensions.GetLocalPosition(mTargetCharacter).x;
		
		mTargetCharacter.FlashMaterial = mTargetCharacter.renderer.material;
		
		mHurtTimer.Play(0.035f, 0.0f);

		mShakeCounter = 0;
		mShakeOn = true;
	}

	private void SetAnimationResult()
	{
		IsFinished = true;
		Extensions.GeneralExtensions.Activate(this.v_Container);
		
		v_TextDamageNumber.text = string.Empty;
		v_TextDamageInfo.text = string.Empty;

		// The info text starts with the number's colour from the previous showing, unless an
		// element relation sets its own colour below.
		v_TextDamageInfo.color = v_TextDamageNumber.color;

		// A failure shows the failed-action text whatever the display mode is.
		if (mDamageMessage.Outcome != EffectResult.eOutcomeModes.Success) {
			v_TextDamageNumber.text = Extensions.GeneralExtensions.FormatValue(this, TextKey.ActionFailed);
			v_TextDamageNumber.color = ColorRed;
		}
		else if (mDamageMessage.DisplayMode != EffectResult.eNumberDisplayModes.NoDisplay) {
			if (mDamageMessage.Relation != eElementRelations.Neutral) {
				v_TextDamageInfo.text = string.Empty;
				switch(mDamageMessage.Relation)
				{
				case eElementRelations.Strong:
					v_TextDamageInfo.text += Extensions.GeneralExtensions.FormatValue(this, TextKey.ElementRelation_Strong);
					v_TextDamageInfo.color = ColorCyan;
					break;
				case eElementRelations.Weak:
					v_TextDamageInfo.text += Extensions.GeneralExtensions.FormatValue(this, TextKey.ElementRelation_Weak);
					v_TextDamageInfo.color = ColorYellow;
					break;
				case eElementRelations.Absorb:
					v_TextDamageInfo.text += Extensions.GeneralExtensions.FormatValue(this, TextKey.ElementRelation_Absorbed);
					v_TextDamageInfo.color = ColorMagenta;
					break;
					
				}
			}

			switch (mDamageMessage.DisplayMode) {
			case EffectResult.eNumberDisplayModes.Damage:
			{
				v_TextDamageNumber.text = mDamageMessage.Value.ToString();
				v_TextDamageNumber.color = ColorRed;
				break;
			}
			case EffectResult.eNumberDisplayModes.Heal:
			{
				// Heal values are stored negative and shown positive, so a Value of -15 shows as a
				// green 15.
				v_TextDamageNumber.text = (-mDamageMessage.Value).ToString();
				v_TextDamageNumber.color = ColorGreen;
				break;
			}
			}
		}

		Extensions.GeneralExtensions.SetLocalY(v_Container, 26.0f);

		// The tk2d meshes only change after Commit.
		v_TextDamageNumber.Commit();
		v_TextDamageInfo.Commit();
		// Starts popup phase 0; UpdateAnimation moves on from here.
		mHurtTimer.Play(0.3f, 0.0f);
		mShakeCounter = 0;
		mState = AnimationState.Showing;
	}

	private void SetAnimationIdle()
	{
		Extensions.GeneralExtensions.Deactivate(this.v_Container);
		mState = AnimationState.Idle;
	}

	public bool IsAnimating()
	{
		// Stays true through the shake and every popup phase, until SetAnimationIdle runs.
		return (mState != AnimationState.Idle);
	}
}
