/*
 * Creates a turn reticle and a pool of target reticles from one prefab and places them over battle
 * units. Awake builds the hidden turn indicator and the empty pool, so it must run before any
 * other call. addTargetIndicators hides the pool, grows it to the number of targets and sets up
 * one reticle per target. CleanUp destroys everything, and only Awake creates a turn indicator, so
 * addIndicator and hideTurnIndicator need one rebuilt after CleanUp.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharIndicatorManager : MonoBehaviour
{
	public GameObject indicatorPrefab;

	private GameObject turnIndicator;
	private List<GameObject> targetIndicators;
	private int count;

	/// <summary>
	/// Destroys the turn indicator and all pooled reticles and empties the pool;
	/// addTargetIndicators refills the pool on demand.
	/// </summary>
	public void CleanUp()
	{
		if (turnIndicator != null)
		{
			Destroy(turnIndicator);
		}

		turnIndicator = null;

		foreach (GameObject indicator in targetIndicators)
		{
			if (indicator != null)
			{
				Destroy(indicator);
			}
		}

		targetIndicators.Clear();
	}

	/// <summary>
	/// Shows the hero or enemy turn reticle over the acting unit, scaled to its collider radius
	/// plus 1.3 (radius 0.7 gives scale 2), with hero reticles flipped.
	/// </summary>
	public void addIndicator(BattleCharacter c)
	{
		if (c.isHeroTeam)
		{
			turnIndicator.GetComponent<CharIndicator>().ShowHeroTurn(c.isHeroTeam);
		}
		else
		{
			turnIndicator.GetComponent<CharIndicator>().ShowEnemyTurn(c.isHeroTeam);
		}
		turnIndicator.transform.localScale = Vector3.one * (c.GetComponent<BattleChar>().characterCollider.radius + 1.3f);
		turnIndicator.transform.position = c.GetComponent<BattleChar>().transform.position;
		turnIndicator.GetComponent<CharIndicator>().SetRotation(c.isHeroTeam ? Mathf.PI : 0.0f);
		turnIndicator.SetActive(true);
	}

	public void addTargetIndicators(ICollection<BattleCharacter> targets, Character character, BattleCharacter targetedCharacter, bool isAoe)
	{
		// All pooled reticles are hidden first, so any beyond the new target count stay hidden.
		hideTargetIndicators();

		// I'm ok with us always potentially having too many things hanging around,
		// but we shouldn't keep track of more than we have.
		if (targets.Count > targetIndicators.Count)
		{
			// Grows the pool only by the shortfall: 2 pooled and 5 targets make 3 more. The pool
			// never shrinks.
			for (int i = targets.Count - targetIndicators.Count, j = 0; j < i; j++)
			{
				instantiateTargetIndicator();
			}
		}

		int index = 0;
		foreach (BattleCharacter battleCharacter in targets)
		{
			BattleChar targetChar = battleCharacter.GetComponent<BattleChar>();
			GameObject indicator = targetIndicators[index];

			// Update indicator scale and position
			float characterScaleDifferenceFromNormal = battleCharacter == BattleManager.Instance().characterTurnManager.activeCharacter ? 0.5f : 0.0f;
			indicator.transform.localScale = Vector3.one * (targetChar.characterCollider.radius + characterScaleDifferenceFromNormal + 1.3f);
			indicator.transform.position = battleCharacter.transform.position;

			// Set target selection and reticle color
			if (battleCharacter.character.unitID != targetedCharacter.character.unitID)
			{
				if (isAoe)
				{
					if (battleCharacter.isHeroTeam)
					{
						indicator.GetComponent<CharIndicator>().ShowHeroUnselected(battleCharacter.isHeroTeam);
					}
					else
					{
						indicator.GetComponent<CharIndicator>().ShowEnemyUnselected(battleCharacter.isHeroTeam);
					}
				}
				else
				{
					indicator.GetComponent<CharIndicator>().ShowCharacterUnselected(battleCharacter.isHeroTeam);
				}
			}
			else
			{
				if (battleCharacter.isHeroTeam)
				{
					indicator.GetComponent<CharIndicator>().ShowHeroSelected(battleCharacter.isHeroTeam);
				}
				else
				{
					indicator.GetComponent<CharIndicator>().ShowEnemySelected(battleCharacter.isHeroTeam);
				}
			}

			// Update indicator billboard
			Billboard billboard = indicator.GetComponentInChildren<Billboard>();
			billboard.m_Origin = battleCharacter.transform;
			indicator.name = "Target Indicator (" + battleCharacter.gameObject.name + ")";
			float buffFromAffinity = character.GetAffinityDamageModifier(battleCharacter.character);

			// With a mid marker, the billboard is offset to the rotated collider center and pushed
			// out by the marker's local z times the larger horizontal scale.
			if (targetChar.midMarker != null)
			{
				billboard.m_OffsetFromOrigin = battleCharacter.transform.rotation * targetChar.characterCollider.center;
				billboard.m_DistanceFromOrigin = targetChar.midMarker.localPosition.z * Mathf.Max(battleCharacter.transform.localScale.x, battleCharacter.transform.localScale.z);
			}
					
			indicator.SetActive(true);
			index++;
		}

		count++;
	}

	private void instantiateTargetIndicator()
	{
		GameObject justInstantiated = Instantiate(indicatorPrefab);
		justInstantiated.name = "Test Target Indicator";
		// New pool entries stay hidden until a target uses them.
		justInstantiated.SetActive(false);
		targetIndicators.Add(justInstantiated);
	}

	private void instantiateTurnIndicator()
	{
		// Does nothing when a turn indicator already exists.
		if (turnIndicator != null)
		{
			return;
		}

		turnIndicator = Instantiate(indicatorPrefab);
		turnIndicator.name = "Turn Indicator";
		turnIndicator.GetComponent<CharIndicator>().ShowHeroTurn(false);
	}

	public void hideTurnIndicator()
	{
		turnIndicator.SetActive(false);
	}

	public void hideTargetIndicators()
	{
		// Guards calls made before Awake has created the pool.
		if (targetIndicators == null)
		{
			return;
		}

		foreach (GameObject target in targetIndicators)
		{
			target.SetActive(false);
		}
	}

	private void Awake()
	{
		instantiateTurnIndicator();
		hideTurnIndicator();
		targetIndicators = new List<GameObject>();
	}
}
