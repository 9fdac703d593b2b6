/*
 * Controls one indicator prefab holding seven reticle objects; each Show method activates exactly
 * one of them and records which reticle is current. Flipped reticles have their child particles
 * turned by pi radians. When the object is enabled, the animator pulses unless the enemy-turn
 * reticle was the last one shown.
 */
using UnityEngine;

public class CharIndicator : MonoBehaviour
{
	public GameObject m_CharacterUnselected;
	public GameObject m_EnemySelected;
	public GameObject m_EnemyUnselected;
	public GameObject m_EnemyTurn;
	public GameObject m_HeroSelected;
	public GameObject m_HeroUnselected;
	public GameObject m_HeroTurn;
	public Animator animator;

	private GameObject[] m_Indicators;
	private enum ReticleShown
	{
		None,
		CharacterUnselected,
		EnemySelected,
		EnemyUnselected,
		EnemyTurn,
		HeroSelected,
		HeroUnselected,
		HeroTurn
	}

	private ReticleShown currentReticle = ReticleShown.None;

	public void ShowCharacterUnselected(bool flipped)
	{
		ShowReticle(m_CharacterUnselected, flipped);
		currentReticle = ReticleShown.CharacterUnselected;
	}

	public void ShowEnemySelected(bool flipped)
	{
		ShowReticle(m_EnemySelected, flipped);
		currentReticle = ReticleShown.EnemySelected;
	}

	public void ShowEnemyUnselected(bool flipped)
	{
		ShowReticle(m_EnemyUnselected, flipped);
		currentReticle = ReticleShown.EnemyUnselected;
	}

	public void ShowEnemyTurn(bool flipped)
	{
		ShowReticle(m_EnemyTurn, flipped);
		currentReticle = ReticleShown.EnemyTurn;
	}

	public void ShowHeroSelected(bool flipped)
	{
		ShowReticle(m_HeroSelected, flipped);
		currentReticle = ReticleShown.HeroSelected;
	}

	public void ShowHeroUnselected(bool flipped)
	{
		ShowReticle(m_HeroUnselected, flipped);
		currentReticle = ReticleShown.HeroUnselected;
	}

	public void ShowHeroTurn(bool flipped)
	{
		ShowReticle(m_HeroTurn, flipped);
		currentReticle = ReticleShown.HeroTurn;
	}

	private void ShowReticle(GameObject reticle, bool flipped)
	{
		// Built on first use from the references assigned on the component.
		if (m_Indicators == null)
		{
			m_Indicators = new GameObject[] { m_CharacterUnselected, m_EnemySelected, m_EnemyUnselected, m_EnemyTurn, m_HeroSelected, m_HeroUnselected, m_HeroTurn };
		}

		// Flipped turns particles half a turn (pi radians); otherwise they start at 0.
		SetRotation(flipped ? Mathf.PI : 0.0f);

		foreach (GameObject indicator in m_Indicators)
		{
			indicator.SetActive(indicator == reticle);
		}
	}

	/// <summary>
	/// Sets the start rotation, in radians, of the child particle systems, inactive ones
	/// included.
	/// </summary>
	public void SetRotation(float radians)
	{
		foreach (ParticleSystem particleSystem in GetComponentsInChildren<ParticleSystem>(true))
		{
			particleSystem.startRotation = radians;
		}
	}

	private void OnEnable()
	{
		if (currentReticle != ReticleShown.EnemyTurn)
		{
			animator.SetTrigger("Pulse");
		}
	}
}
