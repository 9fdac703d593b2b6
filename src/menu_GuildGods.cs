/*
 * Shows the guild titans as 3D models, each rendered by one of VillageManager's guild god cameras
 * into a RawImage. Setup hides the canvas, starts a coroutine that sizes each camera's render
 * texture to its image rect, and loads one model per titanValues entry. The canvas becomes visible
 * only once every model's load has answered. OnMenuClose destroys and unloads the models and turns the
 * cameras off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using UnityEngine;
using UnityEngine.UI;

public class menu_GuildGods : GameMenu, IGameMenu
{
	/// <summary>
	/// Placement of one titan model: id selects the model, and pos and rot (Euler angles in
	/// degrees) place it in front of its camera.
	/// </summary>
	[Serializable]
	public class PositionData
	{
		public int id;

		public Vector3 pos;

		public Vector3 rot;
	}

	public PositionData[] titanValues;

	public RectTransform[] rawImageRects;

	public RawImage[] rawImages;

	public CanvasGroup canvasGroup;

	private List<GameObject> loadedGods = new List<GameObject>();

	public List<GodListItem> godListItems = new List<GodListItem>();

	public void ChooseTitanClick(int id)
	{
		CloseMenu();
		if (VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_GuildHub))
		{
			menu_GuildHub menu = VillageManager.Instance.GetMenu<menu_GuildHub>(VillageManager.MenuType.Menu_GuildHub);
			menu.LoadTitan(id);
		}
	}

	private IEnumerator WaitAFrame()
	{
		// Waiting for the end of the frame lets the rects take their laid-out size before it is
		// read; camera i feeds rawImages[i], sized by rawImageRects[i].
		yield return new WaitForEndOfFrame();
		for (int i = 0; i < VillageManager.Instance.guildGodCameras.Length; i++)
		{
			Camera camera = VillageManager.Instance.guildGodCameras[i];
			Debug.Log(string.Concat("width = ", rawImageRects[i].rect.width, " height = ", rawImageRects[i].rect.height));
			if (camera.targetTexture != null)
			{
				camera.targetTexture.Release();
				UnityEngine.Object.Destroy(camera.targetTexture);
			}
			// A 300x200 rect gives a 300x200 texture with a 24-bit depth buffer; any previous
			// texture is released and destroyed first.
			camera.targetTexture = new RenderTexture((int)rawImageRects[i].rect.width, (int)rawImageRects[i].rect.height, 24);
			rawImages[i].texture = camera.targetTexture;
		}
		VillageManager.Instance.SetGuildGodCameras(true);
	}

	public void Setup(bool create, int currentSelected)
	{
		canvasGroup.alpha = 0f;
		StartCoroutine(WaitAFrame());
		float scale = 1f;
		int modelLoadCount = 0;
		// Entry i pairs with godListItems[i] and guildGodCameras[i]; create picks chooseTitan,
		// otherwise selectTitan.
		for (int i = 0; i < titanValues.Length; i++)
		{
			PositionData positionData = titanValues[i];
			if (create)
			{
				godListItems[i].Initialize(currentSelected, GodListItem.State.chooseTitan);
			}
			else
			{
				godListItems[i].Initialize(currentSelected, GodListItem.State.selectTitan);
			}
			MenuModelLoader.Load3DModel(positionData.id, null, positionData.pos, Quaternion.Euler(positionData.rot), 1f, VillageManager.Instance.guildGodCameras[i], base.gameObject, delegate(GameObject go)
			{
				if (go)
				{
					Util.SetLayer(go, LayerMask.NameToLayer("character layer"));
					loadedGods.Add(go);
					go.transform.localScale = new Vector3(scale, scale, scale);
				}
				modelLoadCount++;
				// A failed load (null) is counted too, so the canvas shows once every load has
				// answered.
				if (modelLoadCount == titanValues.Length)
				{
					canvasGroup.alpha = 1f;
					Singleton<LoadingManager>.Instance.HideSmallLoad();
				}
			});
		}
	}

	public void Close()
	{
		CloseMenu();
	}

	public override void OnMenuClose()
	{
		base.OnMenuClose();
		foreach (GameObject loadedGod in loadedGods)
		{
			UnityEngine.Object.Destroy(loadedGod);
		}
		loadedGods.Clear();
		for (int i = 0; i < titanValues.Length; i++)
		{
			MenuModelLoader.Unload3DModel(titanValues[i].id);
		}
		VillageManager.Instance.SetGuildGodCameras(false);
	}

	public void ChangeTopConfig()
	{
		if (VillageManager.Instance == null)
		{
		}
	}
}
