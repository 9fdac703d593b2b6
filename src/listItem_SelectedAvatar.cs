/*
 * Shows the portrait of a selected character pinned over a listItem_Avatar. Setup copies the
 * target's position and zooms in. LateUpdate keeps the item on the target and zooms out on a left
 * click outside its rectangle. The select button passes the character to the callback set by
 * SetSelectedCallback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class listItem_SelectedAvatar : MonoBehaviour
{
	[SerializeField] private SimpleCharacterPortrait m_CharacterPortrait;
	[SerializeField] private Button m_SelectButton;
	private RectTransform m_RectTransform;
	private Transform m_TargetTransform;
	private Action<Character> m_OnSelect;
	private Character m_Character;

	private void Awake()
	{
		m_RectTransform = transform as RectTransform;
		m_SelectButton.onClick.AddListener(OnSelectButtonClicked);
	}

	private void LateUpdate()
	{
		if (Input.GetMouseButtonDown(0))
		{
			// The parent canvas's camera is used so that the mouse's screen point is tested
			// against the rectangle in the same space the canvas renders in.
			var worldCamera = GetComponentInParent<Canvas>().GetWorldCamera();

			if (!RectTransformUtility.RectangleContainsScreenPoint(m_RectTransform,Input.mousePosition,worldCamera))
			{
				ZoopAnimation.StartZoop(gameObject, false);
			}
		}

		// m_TargetTransform is read on every frame, so Setup must run before the first LateUpdate.
		if (m_RectTransform.position != m_TargetTransform.position)
		{
			m_RectTransform.position = m_TargetTransform.position;
		}
	}

	public void SetSelectedCallback(Action<Character> callback)
	{
		m_OnSelect = callback;
	}

	public void Setup(listItem_Avatar target, Character character)
	{
		m_TargetTransform = target.transform;

		m_Character = character;
		m_CharacterPortrait.InitializeStaticCharacter(m_Character);
		
		m_RectTransform.position = m_TargetTransform.position;
		ZoopAnimation.StartZoop(gameObject, true);
	}

	private void OnSelectButtonClicked()
	{
		// If no callback has been set, clicking does nothing.
		if (m_OnSelect != null)
		{
			m_OnSelect(m_Character);
		}
	}
}
