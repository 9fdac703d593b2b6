/*
 * Guild titan definition with a coin unlock cost, a name and a status icon. ByID(int) hides the
 * base lookup, turns the number into a string id and calls the base.
 */
using UnityEngine;
using I2.Loc;
using System.Collections.Generic;
using System;

[Serializable]
public class GSGuildTitan : GSStaticData<GSGuildTitan>
{
	public long unlock_cost_coins;
	public string name;
	public string localizedName;
	public string statusIcon;

	private static Dictionary<string, GSGuildTitan> byID = new Dictionary<string, GSGuildTitan>();

	public static new GSGuildTitan ByID(int id)
	{
		return ByID(id.ToString());
	}

	public override void PostRuntimeFill()
	{
		// The name is localized only once the post-intro localization source is loaded; before
		// then, localizedName keeps its loaded value.
		if(LocalizationManager.postIntroSourceLoaded)
		{
			localizedName = LocUtil.Localize(name);
		}

		base.PostRuntimeFill();
	}
}
