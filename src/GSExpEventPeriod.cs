/*
 * One time window of an XP event, given as seconds after the schedule start. GetAllOfPeriodID
 * scans the whole table on each call and returns every row that shares the periodID.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

[Serializable]
public class GSExpEventPeriod : GSStaticData<GSExpEventPeriod>
{
	public string periodID;
	public int timeOn;
	public int timeOff;

	public static List<GSExpEventPeriod> GetAllOfPeriodID( string id ) {
		return data.Values.Where( ( x ) => x.periodID == id ).ToList();
	}
}
