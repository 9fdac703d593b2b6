using System.Collections;
using UnityEngine;

public partial class IntroTutorialManager : MonoBehaviour
{
	/// <summary>
	/// Side-quest tutorials skipped together by SkipSideQuestTutorial.
	/// </summary>
	private static readonly ConditionalTutType[] SIDE_QUEST_TUTORIAL_TYPES = new ConditionalTutType[]
	{
		ConditionalTutType.SIDEQUEST_PART1START,
		ConditionalTutType.SIDEQUEST_PART1SPEEDUP,
		ConditionalTutType.SIDEQUEST_PART1COLLECT,
		ConditionalTutType.SIDEQUEST_PART1END,
		ConditionalTutType.SIDEQUEST_PART2START,
		ConditionalTutType.SIDEQUEST_PART2END,
		ConditionalTutType.SIDEQUEST_FIRSTLOSS
	};

	/// <summary>
	/// Waits up to total seconds of game time. After the first nonSkippable seconds a mouse or
	/// touch release ends the wait early.
	/// </summary>
	private IEnumerator SkippableWait(float total, float nonSkippable)
	{
		float elapsed = 0f;
		while (elapsed < total)
		{
			if (elapsed >= nonSkippable && Input.GetMouseButtonUp(0))
			{
				yield break;
			}
			yield return null;
			elapsed += Time.deltaTime;
		}
	}

	/// <summary>
	/// Runs the step's special action and finishes when it is done. A step without one finishes at
	/// once. The actions DoTutorialStep handles itself are "clearLoad" and "delayEnemies"; here the
	/// action names the village menu (VillageManager.MenuType) that the player is asked to open,
	/// and the step waits until it is open. An unknown name is logged and ends the action.
	/// </summary>
	private IEnumerator SpecialAction(TutorialStepData step)
	{
		if (string.IsNullOrEmpty(step.specialAction))
		{
			yield break;
		}
		VillageManager.MenuType menuType;
		if (!System.Enum.TryParse(step.specialAction, out menuType))
		{
			Debug.LogError("IntroTutorialManager.SpecialAction: unknown action " + step.specialAction);
			yield break;
		}
		while (VillageManager.Instance == null || !VillageManager.Instance.IsMenuOpen(menuType))
		{
			yield return null;
		}
	}

	/// <summary>
	/// Ends the running side-quest tutorial: every side-quest tutorial is recorded as done, so
	/// none is offered again, and clearing isTutorial makes DoConditionalTutorial skip the
	/// remaining steps.
	/// </summary>
	private void SkipSideQuestTutorial()
	{
		Debug.Log("IntroTutorialManager.SkipSideQuestTutorial");
		foreach (ConditionalTutType tutType in SIDE_QUEST_TUTORIAL_TYPES)
		{
			AddTutorialKey(tutType);
		}
		overlay.arrowGeneral.gameObject.SetActive(false);
		if (glowTest != null)
		{
			UnityEngine.Object.Destroy(glowTest);
			glowTest = null;
		}
		isTutorial = false;
	}
}
