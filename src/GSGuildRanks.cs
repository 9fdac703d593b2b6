/*
 * Static guild rank row that holds only a name.
 */
using UnityEngine;
using System;

[Serializable]
public class GSGuildRanks : GSStaticData<GSGuildRanks>
{
	public string name;
}
