/*
 * In-app purchase row naming the item to give. ID parses the string id on every read and throws
 * FormatException if it is not an integer. localizedName is localized on every read.
 */
using UnityEngine;
using I2.Loc;
using System;

[Serializable]
public class GSIAP : GSStaticData<GSIAP>
{
	public string name;
	public int giveItemID;
	public float priceDevReference;

	public int ID { get { return int.Parse(id); } }
	public string localizedName
	{
		get
		{
			return LocUtil.Localize(name);
		}
	}
}
