/*
 * Tracks server-driven reset timers for each ResetType, caching each last reset timestamp in
 * PlayerPrefs under "RESETPREF_" plus the enum name. TryResetableAction sends a resetable-action
 * request when no timestamp is cached or the cached timer has run out. activeActionTries blocks a
 * second request of the same type until the reply arrives. Replies go through
 * CacheServerTimeResponse, which stores the new timestamps, raises OnTimersUpdated and refreshes
 * upgrade notifications before the caller's callback runs.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Newtonsoft.Json;

public class ResetTimerManager
{
    #region Properties

    public static readonly int DAILY_SUMMON_KEY_ID = 210;
    public static readonly string dailyRewardPrefKey = "RESETPREF_DAILYREWARD";

    #endregion

    #region Events

    public delegate void TimersUpdated(ResetTime[] newTimes);
    public static event TimersUpdated OnTimersUpdated;

    #endregion

    #region Private Variables

    private static List<ResetType> activeActionTries = new List<ResetType>();

	#endregion

	public enum ResetType
	{
		freeSummon = 1,
        dailyReward = 2
	}

    #region Static Functions
    public static bool TryingResetableAction(ResetType type) {
        return activeActionTries.Contains(type);
    }

	/// <summary>
	/// Skipped during the tutorial. The in-flight entry is removed on every reply, but the callback
	/// runs only for a non-null response. With no cached timestamp the request is sent whatever the
	/// time, and the hero summoner menu is told to recheck keys.
	/// </summary>
	static void TryResetableAction(ResetType type, System.Action actionResetCallback = null) {
        if (IntroTutorialManager.isTutorial) {
            return;
        }

		if (activeActionTries.Contains(type)) {
			return;
		}

        if (PlayerPrefs.HasKey("RESETPREF_" + type.ToString())) {
            if (TimeTillNextReset(type) <= 0) {
                activeActionTries.Add(type);
                ServerManager.Instance.SendMSG_doResetableAction(type, (ServerObjects.ServerObj_Response resp) => {
                    if (activeActionTries.Contains(type)) {
                        activeActionTries.Remove(type);
                    }

                    if (resp != null) {
                        // cache the times
                        if (resp.resetTimers != null) {
                            CacheServerTimeResponse(resp.resetTimers);
                        }

                        if (actionResetCallback != null) {
                            actionResetCallback();
                        }
                    }
                });
            }
        } else {
            activeActionTries.Add(type);
            ServerManager.Instance.SendMSG_doResetableAction(type, (ServerObjects.ServerObj_Response resp) => {
                if (activeActionTries.Contains(type)) {
                    activeActionTries.Remove(type);
                }

                if (resp != null) {
                    // cache the times
                    if (resp.resetTimers != null) {
                        CacheServerTimeResponse(resp.resetTimers);
						if (VillageManager.Instance != null) {
							menu_HeroSummoner summoner = VillageManager.Instance.GetMenu<menu_HeroSummoner>(VillageManager.MenuType.Menu_HeroSummoner);
							if (summoner)
							{
								summoner.ForceCheckKeys();
							}
                        }
                    }

                    if (actionResetCallback != null) {
                        actionResetCallback();
                    }
                }
            });
        }
    }

    public static int GetSecsTillNextDailyReward() {

        if (BlitzPlayerPrefs.HasKey(dailyRewardPrefKey)) {
            DailyRewardJsonObject dailyReward = JsonConvert.DeserializeObject<DailyRewardJsonObject>(BlitzPlayerPrefs.GetString(dailyRewardPrefKey));

            // Next reward time is startTs plus one day per claimed day, e.g. dayClaimed 2 gives
            // startTs + 172800 seconds.
            return (int)DBTimeHelper.SecondsUntilTimestamp((dailyReward.startTs + (dailyReward.dayClaimed * 24 * 60 * 60)));
        }

        // Without a stored daily reward this returns -10.
        return -10;
    }

    public static void DailyKeyTimeCheck(System.Action actionResetCallback = null) {
        // Players below level 3 skip the check, and it runs only when the user lacks the daily
        // summon key item.
        if (BlitzHelper.currentUser.GetLevel() < 3) {
            return;
        }
        // if I have a free summon key from my daily reward Id I don't need to check for another one!
        if (!BlitzHelper.currentUser.HasItems( new Dictionary<int, int>{ { DAILY_SUMMON_KEY_ID, 1 } })) {
			TryResetableAction(ResetType.freeSummon, actionResetCallback);
		}
	}

	public static int TimeTillNextReset(ResetType resetType) {
        
		int ID = (int)resetType;
        // A missing pref reads as timestamp 0.
        int tillReset = (int)DBTimeHelper.SecondsUntilTimestamp(PlayerPrefs.GetInt("RESETPREF_" + resetType.ToString(), 0));

		// Adds the configured reset interval to the seconds until the last reset, which are
		// negative once that time has passed, e.g. an interval of 86400 and a reset 3600 seconds
		// ago give 82800. Zero or less means a reset is due.
		return DB.ResetTimeDB.GetResetTime(ID).sec + tillReset;
	}

	static void CacheServerTimeResponse(ResetTime[] resetTimes) {
        for (int i = 0; i < resetTimes.Length; i++) {
            // The server ID is cast straight to ResetType, so it must match the enum values 1 or 2
            // for the key name to be a known one.
            ResetType rType = (ResetType)resetTimes[i].ID;
			// Timestamps are cut to int before storing, matching the int read back in
			// TimeTillNextReset.
			PlayerPrefs.SetInt("RESETPREF_" + rType.ToString(), (int)resetTimes[i].lastResetTS);
		}
        if (OnTimersUpdated != null) {
            OnTimersUpdated(resetTimes);
        }

        InGameNotificationManager.UpdateUpgradeNotifications();
    }

    #endregion

    #region Helper Classes

    public class ResetTime {
        /// <summary>
        /// Holds a ResetType value as an int.
        /// </summary>
        public int ID;
        public long lastResetTS;

        public ResetTime(int ID, long lastResetTS) {
            this.ID = ID;
            this.lastResetTS = lastResetTS;
        }
    }
    #endregion

    /// <summary>
    /// Json.NET fills these by field name from the string stored under dailyRewardPrefKey.
    /// </summary>
    public class DailyRewardJsonObject {
        // We must keep the fields the same as the JSON structure
        #pragma warning disable 0649

        public int dailyRewardID;
        public int dayClaimed;
        public int realDay;
        public int startTs;
        public string GSSummonKeyID;

        #pragma warning restore 0649
    }
}
