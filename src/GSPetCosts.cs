/*
 * Holds pet cost rows and looks them up by how many times a pet has been equipped. Lookups go
 * through a static dictionary keyed on times_equipped that is filled from data on the first call.
 * Clearing the static cache empties that dictionary, so the next lookup rebuilds it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class GSPetCosts : GSStaticData<GSPetCosts>
{
	public int cost;
	public int times_equipped;

	protected override void OnClearStaticCache()
	{
		base.OnClearStaticCache();

		s_ByTimesEquipped.Clear();
	}
    

    public static GSPetCosts ByTimesEquipped(int times)
    {
        // An empty dictionary means it has not been built yet. If data is null, null is returned
        // before anything is cached.
        if (s_ByTimesEquipped.Count <= 0)
        {
			if (data == null)
				return null;
            s_ByTimesEquipped = new Dictionary<int, GSPetCosts>(data.Count);
            foreach (GSPetCosts staticObject in data.Values)
            {
                // Rows that share a times_equipped value overwrite each other, so the last one
                // enumerated wins.
                s_ByTimesEquipped[staticObject.times_equipped] = staticObject;
            }
        }

        if (s_ByTimesEquipped.ContainsKey(times))
        {
            return s_ByTimesEquipped[times];
        }
        else
        {
            Debug.LogError("timesEquipped " + times + " was not found!");
            return null;
        }
    }

	#region Serialization

	[JsonIgnore] private static Dictionary<int, GSPetCosts> s_ByTimesEquipped = new Dictionary<int, GSPetCosts>();
	#endregion
}
