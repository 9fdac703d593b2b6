using UnityEngine;
using System;

/// <summary>
/// This class links two Special Event IDs together. The first ID is a Special Event with a BIG BANNER,
/// while the second ID may be any Special Event. The first event is the valid parent, while the subsequent
/// bundled events are unique children. The first event's BIG BANNER will open the Village button, while
/// the bundled events on the bottom row will do only what the children's rules define.
/// </summary>
[Serializable]
public class GSEventBundle : GSStaticData<GSEventBundle>
{
	/// <summary>Prefab to use on the left column, under the main banner.</summary>
	public VillageManager.MenuType menuType;

	/// <summary>Added to the right side</summary>
	public VillageManager.MenuType menuType2;
}
