using Extensions;
using UnityEngine;

/// <summary>
/// Displays a character's status effects as text glyphs.
/// </summary>
public class IndicatorStatusEffect : MonoBehaviour
{
	private Character			m_Character = null;
	private tk2dTextMesh		m_TextMesh = null;
	/// <summary>
	/// Must be called before UpdateText, which uses the text mesh fetched here.
	/// </summary>
	public void Bind(Character parentCharacter)
	{
		m_Character = parentCharacter;
		m_TextMesh = this.GetComponent<tk2dTextMesh>();
	}

	public void UpdateText()
	{
		// Clear the text; only show effects for a living character that has any.
		m_TextMesh.text = string.Empty;
		if(m_Character == null || m_Character.IsAlive() == false || m_Character.StatusEffects.IsEmpty() == true)
		{
			// The hero is dead or has no effects, just don't display anything.
		}
		else
		{
			// Aligns horizontally with the character while keeping this object's own height.
			this.SetLocalPosition(m_Character.GetLocalPosition().x, base.gameObject.GetLocalPosition().y);
			for(int i = 0, numIndicators = m_Character.StatusEffects.Count; i < numIndicators; i++)
			{
                // Each effect adds one glyph, in the order the effects are stored.
                m_TextMesh.text += AccentTable.GetUpperIToThornAccent(m_Character.StatusEffects[i].GetEffectType());
			}
		}
		// Commit runs in every case, so a cleared text is pushed to the mesh too.
		m_TextMesh.Commit();
	}
}
