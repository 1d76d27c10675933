/*
 * Shows an integer on a tk2dTextMesh as prefix, value and suffix, counting from the shown value to
 * a new target over 0.5 seconds. BeginAnimation must run first, since it finds the text mesh and
 * creates the timer that SetTarget restarts; Update then interpolates each frame and snaps to the
 * target once the timer stops.
 */
using UnityEngine;

public class AnimatedNumberDisplay : MonoBehaviour 
{
	private tk2dTextMesh m_textMesh;
	private Timer m_animText;
	private static readonly float k_animSpeed = 0.5f;

	private int p_oldValue;
	private int p_newValue;
	private int p_curValue;
	private int p_changeAmount;
	private string p_prefix;
	private string p_suffix;

	public void BeginAnimation( string prefix, string suffix, int startValue )
	{
		if( m_textMesh == null )
			m_textMesh = this.GetComponent<tk2dTextMesh>();
		if( m_animText == null )
			m_animText = new Timer( Timer.eTimerModes.Once, k_animSpeed, false );

		p_newValue = startValue;
		p_oldValue = startValue;
		p_curValue = startValue;
		p_changeAmount = 0;
		p_prefix = prefix;
		p_suffix = suffix;

		m_animText.Pause();
		setText();
	}

	private void Update()
	{
		if( m_animText == null )
			return;

		if( m_animText.IsRunning() )
		{
			// With old value 10, change 20 and progress 0.5, this shows 10 + 10 = 20.
			p_curValue = p_oldValue + Globals.RoundToInt( m_animText.GetProgress() * p_changeAmount );
			setText();
		}
		else if( p_curValue != p_newValue )
		{
			p_curValue = p_newValue;
			setText();
		}
	}

	public void SetTarget( int value )
	{
		p_newValue = value;
		// Starting from the shown value lets a retarget during an animation continue without a
		// jump.
		p_oldValue = p_curValue;
		p_changeAmount = p_newValue - p_oldValue;
		if( p_changeAmount != 0 )
			m_animText.Restart();
	}

	public void SetSuffix( string suffix )
	{
		p_suffix = suffix;
		setText();
	}

	private void setText()
	{
		m_textMesh.SetText( p_prefix + p_curValue.ToString() + p_suffix );
	}

	public void SetColor( Color color )
	{
		m_textMesh.SetColor( color );
	}

	public int GetCurrentValue()
	{
		return p_curValue;
	}
}
