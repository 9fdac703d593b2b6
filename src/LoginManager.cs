/*
 * Signs the player in when the scene starts and turns the server's reply into the in-memory user.
 * Start picks a path from stored prefs: with a saved userID it sends user.login, otherwise it
 * sends user.create, whose reply saves fresh credentials and then makes the same login request.
 * Response_Login parses the reply and fills defaults for anything the server left out. It then
 * builds BlitzHelper.currentUser, starts dependent managers, loads the start scene and raises
 * guild and hero notifications. Failed or rejected requests end in a popup that restarts the game,
 * and the flags firstLogin and newInstall carry the create path's state into the login request and
 * its reply.
 */
using VALBEVIK;
using I2.Loc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using ServerObjects;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Newtonsoft.Json.Converters;

public class LoginManager : MonoBehaviour
{
    /// <summary>
    /// Used as the pref key for the guild ID seen at the last successful login. A value of 0 means
    /// no guild, which is how Response_Login spots a newly joined guild.
    /// </summary>
    public static string GUILD_ID_FOR_JOIN_NOTIFICATION = "GUILD_ID_FOR_JOIN_NOTIFICATION";
    
    /// <summary>
    /// Static, so it can be read without this instance. It is set true only after a successful
    /// login reply has been fully applied.
    /// </summary>
    public static bool loggedIn;
    public Text m_TxtUserName;
    public ProgressBarBehaviour m_ProgressBar;
    public menu_AccountError3 m_MenuAccountError3;

    /// <summary>
    /// Set only by Response_CreateNewUser, so install analytics fire only in the session that
    /// created the account.
    /// </summary>
    bool newInstall = false;
    /// <summary>
    /// True when Start found no saved userID; the login that follows account creation then sends it
    /// to the server.
    /// </summary>
    bool firstLogin = false;

    public void DevStart()
    {
        SceneManager.LoadScene("TestBattleSetup");
    }

    // Use this for initialization
    void Start ()
    {
        // The timer is ended only on a successful login, so failed logins leave it running.
        ELog.startTimer("login");
        m_ProgressBar.SetCurrentFill(0.0f); //not actually a percentage
        // A saved userID means an account already exists on this device; without one, a new
        // account is requested first.
        if (BlitzPlayerPrefs.HasKey("userID"))
        {
            StartLoginProcess();
        }
        else
        {
            firstLogin = true;
            CreateNewUser();
        }
    }

    /// <summary>
    /// Reads the credentials back from prefs, so it does nothing until a userID has been saved.
    /// </summary>
    public void StartLoginProcess()
    {
        if (BlitzPlayerPrefs.HasKey("userID"))
        {
            AttemptLogin(BlitzPlayerPrefs.GetInt("userID", 0), BlitzPlayerPrefs.GetString("userPass", null));
        }
    }

    /// <summary>
    /// Builds a flat string map and posts it as JSON. Response_Login handles the reply, or receives
    /// null if the request fails.
    /// </summary>
    void AttemptLogin(int userID, string pass, bool resolveConflict = false)
    {
        Dictionary<string, string> sendObj = new Dictionary<string, string>();
        sendObj.Add("cmd", "user.login");
        sendObj.Add("userID", userID.ToString());

        if (firstLogin)
        {
            // bool.ToString sends "True"; on later logins the key is left out entirely.
            sendObj.Add("firstLogin", firstLogin.ToString());
        }
        
        sendObj.Add("pass", pass);
        sendObj.Add("gameVersion", Application.version);
        sendObj.Add("bundleId", Application.identifier);

        // Set only from AccountConflictResolved, after the player has picked one of two
        // conflicting accounts.
        if (resolveConflict)
            sendObj.Add("resolveConflict", "1");

        // Social entries are merged with the indexer rather than Add because gameVersion and
        // bundleId already exist in this map. Add would throw on those duplicate keys; the indexer
        // lets the social values overwrite them.
        if (!DevCheats.ignoreSocialLinks)
            GetSocialData().ToList().ForEach(x => sendObj[x.Key] = x.Value);

        string json = JsonConvert.SerializeObject(sendObj, Formatting.Indented);
        ServerManager.Instance.SendWWWMessage("json", json, "login", Response_Login);
    }
    
    /// <summary>
    /// Requests a new account; the reply goes to Response_CreateNewUser, which saves the
    /// credentials and then logs in.
    /// </summary>
    public void CreateNewUser()
    {
        Dictionary<string, string> sendObj = new Dictionary<string, string>();
        sendObj.Add("cmd", "user.create");

        //SOCIAL LINK CHECK HERE
        if (!DevCheats.ignoreSocialLinks)
            GetSocialData().ToList().ForEach(x => sendObj[x.Key] = x.Value);

        string json = JsonConvert.SerializeObject(sendObj);
        ServerManager.Instance.SendWWWMessage("json", json, "createUser", Response_CreateNewUser);
    }
    
    /// <summary>
    /// Returns an empty map unless platform sign-in succeeded, so callers can merge the result
    /// without checking.
    /// </summary>
    Dictionary<string, string> GetSocialData()
    {
        Dictionary<string, string> sendObj = new Dictionary<string, string>();

        if (SingletonWithoutMonoBehaviour<SocialManager>.Instance.authenticationSuccessful)
        {
            sendObj.Add("googlePlayID", Social.localUser.id);
            sendObj.Add("googlePlayName", Social.localUser.userName);
            sendObj["gameVersion"] = Application.version;
            sendObj.Add("bundleId", Application.identifier);
            // playerId is left out when the platform ID is null or empty, rather than sent blank.
            if(!string.IsNullOrEmpty(SingletonWithoutMonoBehaviour<SocialManager>.Instance.PlatformID()))
                sendObj.Add("playerId", SingletonWithoutMonoBehaviour<SocialManager>.Instance.PlatformID());
        }
        
        return sendObj;
    }

    /// <summary>
    /// Credentials must be written before StartLoginProcess, because it reads userID and userPass
    /// back from prefs and does nothing without userID. A failed request (null) goes to the login
    /// handler, whose connection popup restarts the game.
    /// </summary>
    void Response_CreateNewUser(string text)
    {
        if (text == null)
        {
            Response_Login(null);
            return;
        }
        newUserLoginObj newUser = JsonConvert.DeserializeObject<newUserLoginObj>(text);
         
            // The flare credentials saved below are the same prefs that AccountConflictResolved
            // later overwrites.
            BlitzPlayerPrefs.SetInt("userID", newUser.userID);

            ELog.setUserID(newUser.userID);
            BlitzPlayerPrefs.SetString("userPass", newUser.pass);
      
        
        BlitzPlayerPrefs.SetString("flarePlatformUserID", newUser.flarePlatformUserID);
        BlitzPlayerPrefs.SetString("flarePass", newUser.flarePass);

        BlitzPlayerPrefs.SetString("abTest", newUser.abTest);

        // Read in Response_Login to fire install analytics once the login succeeds.
        newInstall = true;
        
        string filePath = Application.persistentDataPath + "/com.paperplanetools.ratebox.RateBoxStatistics.xml";

        Debug.Log(filePath);

        // Any copy of this file left in persistent data is removed, so it does not carry over to
        // the new account.
        if (System.IO.File.Exists(filePath))
        {
            System.IO.File.Delete(filePath);
        }

        StartLoginProcess();
    }

    void Response_Login(string text)
    {
        // Null means the request itself failed; the only way forward is the popup, which restarts
        // the game.
        if (text == null)
        {
            PopupManager.Instance().NewOkayPopup(ScriptLocalization.TXT_SCRIPTS_Connection_Issue, ScriptLocalization.TXT_SCRIPTS_Connection_CouldNotConnect,
                () =>
                {
                    StartSceneManager.RestartGame();
                });
            return;
        }
        
        m_ProgressBar.SetCurrentFill(0.8f); //not actually a percentage
       
       Debug.Log("login response received");
        
        //replace '[]' with null. [] = array. null = single object
        text = text.Replace("[]", "null");

        //NullValueHandling = NullValueHandling.Ignore - this lets us not set properties that have no matching value in the serialized string
        JsonSerializerSettings jsonSettings = new JsonSerializerSettings();
        // With Ignore, nulls, including those made from "[]" above, leave members at their
        // defaults. For example, "pets":[] becomes "pets":null, so pets stays null and the checks
        // below treat it as absent. The replacement is textual, so every "[]" in the body changes,
        // strings included.
        jsonSettings.NullValueHandling = NullValueHandling.Ignore;
        jsonSettings.Converters.Add(new ServerManager.BoolConverter());
        // StringEnumConverter lets enum members be read from their names as well as their numbers.
        jsonSettings.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter());

        LoginObj logObj = JsonConvert.DeserializeObject<LoginObj>(text, jsonSettings);

        // The session ID is stored before success is checked, so a failed reply, or one without a
        // flare block, writes "0".
        string sessionID = "0";
        if (logObj.flare != null)
            sessionID = logObj.flare.sessionId;
        BlitzPlayerPrefs.SetString("sessionID", sessionID);

        // LOGIN INFO - check to see if info is good. if it is: log the user in
        if (logObj.success)
        {
               // Everything in this branch reads logObj.userData without a null check, so a
               // successful reply must carry it.
               DBTimeHelper.SetLoginTime(logObj.DBTime);

                // The dictionaries and arrays start empty and are replaced only when the server
                // sent a value, so LocalUser never receives null for them.
                Dictionary<int, int> keys = new Dictionary<int, int>();
                Dictionary<int, Character> units = new Dictionary<int, Character>();
                Dictionary<int, long> currencies = new Dictionary<int, long>();
                Dictionary<int, int> items = new Dictionary<int, int>();
                Dictionary<int, Pet> pets = new Dictionary<int, Pet>();
                DailyHeroPiece dailyHeroPieces = null;
                DailyHeroPieceNew[] dailyHeroPiecesNew = null;
                GuildInfo guildInfo = null;
                // Two stamina entries, keyed 1 and 2, start at zero. A server stamina map replaces
                // both of them outright rather than merging.
                Dictionary<int, DataUsedStamina> activeStamina = new Dictionary<int, DataUsedStamina>
                {
                    {1, new DataUsedStamina(1, 0, 0)},
                    {2, new DataUsedStamina(2, 0, 0)}
                };
                DailyShopHero dailyHeroData = null;
                int[] pvpDefenders = new int[0];
                int[] userABTestGroups = new int[0];
                int numTrophies = 0;
                int pvpKills = 0;
                long pvpChestCooldownTimeStamp = 0;
                ActiveQuest[] activeQuests = new ActiveQuest[0];
                long creationTimeStamp = 0;
                Dictionary<string, TieredGachaProgress> tieredGachaProgress = new Dictionary<string, TieredGachaProgress>();

                var userExp = 0L;

                // Assign values only if we have them
                if (logObj.userData.exp != 0)
                    userExp = logObj.userData.exp;

                friendsObj[] friendObj = null;

                if (logObj.userData.friends != null)
                    friendObj = logObj.userData.friends;

                if (logObj.userData.items != null)
                    items = logObj.userData.items;

                if (logObj.userData.units != null)
                {
                    // The capacity matches the server's count, but classIDs missing from
                    // GSCharacter are logged and skipped, so the result can hold fewer units. Keys
                    // stay the server's unit IDs.
                    units = new Dictionary<int, Character>(logObj.userData.units.Count);//not using a for loop here because we need the integer key
                    foreach (KeyValuePair<int, Unit> KVP in logObj.userData.units)
                    {
                        Unit u = KVP.Value;
                        var unitID = KVP.Key;
                        GSCharacter gsChar = GSCharacter.ByClassID(u.classID);

                        if (gsChar == null)
                        {
                            Debug.LogError("The server says the player has classID " + u.classID + ", but there's no character with that classID in GSCharacter!");
                            continue;
                        }

                        var c = Character.FromCharacter(gsChar, u.exp, u.rank, unitID, u.unitKeys);

                        units[unitID] = c;

                    }

                }

                if (logObj.userData.currency != null)
                    currencies = logObj.userData.currency;

                if (logObj.userData.keys != null)
                    keys = logObj.userData.keys;

                if (logObj.userData.pets != null)
                {
                    foreach (KeyValuePair<int, Pet> KVP in logObj.userData.pets)
                    {
                        // Pets for which Pet.FromServer returns null are dropped, which keeps
                        // their IDs out of the map.
                        Pet pet = Pet.FromServer(KVP.Value);
                        if (pet != null)
                        {
                            pets[KVP.Key] = pet;
                        }
                    }
                }

                if (logObj.userData.pvpDefenders != null)
                    pvpDefenders = logObj.userData.pvpDefenders;

                if (logObj.userData.numTrophies != 0)
                    numTrophies = logObj.userData.numTrophies;

                // Only positive values are taken here and in the next check, so a negative kill
                // count or chest reset time from the server reads as 0.
                if (logObj.userData.pvpDailyKills > 0)
                    pvpKills = logObj.userData.pvpDailyKills;

                if (logObj.userData.pvpChestResetTS > 0)
                    pvpChestCooldownTimeStamp = logObj.userData.pvpChestResetTS;

                if (logObj.userData.stamina != null)
                    activeStamina = logObj.userData.stamina;

                if (logObj.userData.activeQuests != null)
                    activeQuests = logObj.userData.activeQuests;

                if(logObj.userData.dailyShopHero!=null)
                    dailyHeroData = logObj.userData.dailyShopHero;

                if (logObj.userData.dailyHeroPieces != null)
                    dailyHeroPieces = logObj.userData.dailyHeroPieces;
                if (logObj.userData.dailyHeroPiecesNew != null)
                    dailyHeroPiecesNew = logObj.userData.dailyHeroPiecesNew;
                if (logObj.userData.ABGroups != null)
                    userABTestGroups = logObj.userData.ABGroups;

                if (logObj.userData.creationTimestamp != 0)
                    creationTimeStamp = logObj.userData.creationTimestamp;
                
                    if (logObj.guildInfo != null)
                        guildInfo = logObj.guildInfo;
                
                profileStatsObj statsObj = null;
                if (logObj.stats != null)
                    statsObj = logObj.stats;

                if (logObj.userData.tiered_gacahs != null)
                    tieredGachaProgress = logObj.userData.tiered_gacahs;
                
                DataManager.OverrideEventData(logObj.eventData);

                // Tutorial progress comes from PlayerPrefs, not BlitzPlayerPrefs, and backfills
                // checkpoint keys the server lacks. A progress of 3 adds checkpointKeys[1], [2]
                // and [3] with value 1 when missing; it never touches index 0 and never overwrites
                // a server value. checkpointKeys must hold at least progress + 1 entries, or the
                // indexing throws.
                int tutorialProgress = PlayerPrefs.GetInt("TUTORIAL_PROGRESS_KEY", 0);

                if (tutorialProgress > 0)
                {
                    for (int i = 1; i <= tutorialProgress; i++)
                    {
                        if (!keys.ContainsKey(IntroTutorialManager.checkpointKeys[i]))
                        {
                            keys.Add(IntroTutorialManager.checkpointKeys[i], 1);
                        }
                    }
                }

                var name = logObj.userData.username;

                // The ID and password come from prefs rather than the reply. keys already include
                // the backfilled checkpoints, so this call must follow that loop.
                BlitzHelper.currentUser = new LocalUser(BlitzPlayerPrefs.GetInt("userID", 0), name, BlitzPlayerPrefs.GetString("userPass", null), userExp,
                    currencies, items, units, keys, activeStamina, pets, pvpDefenders, numTrophies, pvpKills, pvpChestCooldownTimeStamp, activeQuests,
                    dailyHeroData, dailyHeroPieces, dailyHeroPiecesNew, userABTestGroups, creationTimeStamp, logObj.allProgressionEventProgress,
                    guildInfo, logObj.guild_chat_update_time, logObj.guild_activity_log_update_time, statsObj, tieredGachaProgress, logObj.gGifts);
                ELog.setUserID(BlitzHelper.currentUser.ID);
            
                // Friendship rows are applied after LocalUser exists because they write into its
                // classFriendships. Pairs are directed, so (5,7) and (7,5) land in different
                // entries. A repeated pair adds up: rows (5,7,10) and (5,7,4) give 14 plus any
                // value already stored.
                if (friendObj != null)
                {
                    for (int i = 0; i < friendObj.Length; i++)
                    {
                        int cID1 = friendObj[i].classID1;
                        int cID2 = friendObj[i].classID2;
                        int affinity = friendObj[i].exp;

                        if (BlitzHelper.currentUser.classFriendships.ContainsKey(cID1))
                        {
                            if (BlitzHelper.currentUser.classFriendships[cID1].ContainsKey(cID2))
                            {
                                BlitzHelper.currentUser.classFriendships[cID1][cID2] = BlitzHelper.currentUser.classFriendships[cID1][cID2] + affinity;
                            }
                            else
                            {
                                BlitzHelper.currentUser.classFriendships[cID1][cID2] = affinity;
                            }
                        }
                        else
                        {
                            Dictionary<int, int> newFriend = new Dictionary<int, int>
                            {
                                [cID2] = affinity
                            };
                            BlitzHelper.currentUser.classFriendships.Add(cID1, newFriend);
                        }
                    }
                }

                //all done!
                ELog.endTimer("login");
                // Set before the start scene loads, so code in that scene sees a finished login.
                loggedIn = true;
                if (newInstall)
                {
                    // Runs only when this same session created the account.
                    Singleton<AnalyticsManager>.Instance.DoInstall();
                }
                // Dungeon info goes straight from the reply to its manager rather than through
                // LocalUser.
                Singleton<DraftDungeonManager>.Instance.Initialize(logObj.dungeonInfo);
                Singleton<AnalyticsManager>.Instance.DoSessionStart();
                QuestManager.Instance.Init();
                //load start scene
                if (!BlitzHelper.startSceneRan)
                    SceneManager.LoadScene("StartScene");

                //did we join a guild? do any associated actions and notifications
                if (guildInfo != null && guildInfo.guildID > 0)
                {

                    // Notifies only when the stored ID is 0 or less, meaning the player had no
                    // guild at the last login. For example, stored 0 with guildID 12 notifies,
                    // while stored 12 with guildID 15 does not; in both cases the current ID is
                    // saved afterwards.
                    int prevGuildId = BlitzPlayerPrefs.GetInt(GUILD_ID_FOR_JOIN_NOTIFICATION, 0);
                    if (prevGuildId <= 0 && prevGuildId != guildInfo.guildID)
                    {
                        QuestManager.Instance.OnGuildJoinedOrCreated();

                        InGameNotificationManager.Notify(InGameNotificationManager.NOTIFICATION_ID_FOR_GUILD_JOINED,
                            InGameNotificationManager.Notification.DEFAULT_UNIQUE_ID,
                            InGameNotificationManager.Notification.DEFAULT_QUANTITY,
                            InGameNotificationManager.NotificationType.New,
                            InGameNotificationManager.NotificationCategory.GuildJoined);
                    }
                    BlitzPlayerPrefs.SetInt(GUILD_ID_FOR_JOIN_NOTIFICATION, guildInfo.guildID);
                }
                else
                {
                    // Resetting to 0 while guildless means that joining a guild later will notify
                    // again.
                    BlitzPlayerPrefs.SetInt(GUILD_ID_FOR_JOIN_NOTIFICATION, 0);
                }


                //sort out whether to show the new heroes tab notifications for new heroes
                foreach (GSCharacterStatus status in GSCharacterStatus.GetActiveStatusesForAllCharacters())
                {
                    //only new and limited time heroes
                    if (status.characterState == HeroState.New || status.characterState == HeroState.LimitedTime)
                    {
                        // Notify is called once for each unseen New or LimitedTime status, every
                        // time with the same notification ID.
                        if (GSCharacterStatus.HasPlayerSeenThisStatus(status) == false)
                        {
                            InGameNotificationManager.Notify(SubMenu_NewHeroes.s_STATICNOTIFICATIONINT, InGameNotificationManager.NotificationType.New, InGameNotificationManager.NotificationCategory.Hero);
                        }
                    }
                }

                Singleton<DeviceNotificationManager>.Instance.RequestPermission();   //reschedule any local notifications that may have been removed by closing the game
                NotificationScheduleManager.ClearAllNotifications();

                Singleton<IAPPurchaser>.Instance.ProcessQueuedPurchasesFromBeforeLogin(); //do this last so we can use all the data available
           
        }
        else if (!logObj.success && logObj.code == 4)
        {
            string contentString = logObj.error.Replace("//", string.Empty);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;
            flareErrorData errorData = JsonConvert.DeserializeObject<flareErrorData>(contentString, settings);
        }
        else
        {
                // errorCode 1 shows the suspension popup, and both of its buttons restart the
                // game. The contact button first opens a support email with the reply's userID and
                // username, so userData must be present in this reply.
                if (!logObj.success && logObj.errorCode == 1)
                {
                    PopupManager.Instance().NewConfirmationPopup(ScriptLocalization.TXT_SCRIPTS_Connection_Issue, ScriptLocalization.TXT_SCRIPTS_Connection_Banned,
                        ScriptLocalization.TXT_UI_Generic_OKAY,
                        ScriptLocalization.TXT_SCRIPTS_Connection_Contact,
                        () =>
                        {
                            StartSceneManager.RestartGame();
                        }, () =>
                        {
                            menu_Options02.CSEmail("Dark Moon Feedback - Account suspended", logObj.userData.userID, logObj.userData.username, 0);
                            StartSceneManager.RestartGame();
                        },
                        ColorConstants.buttonBlue, ColorConstants.buttonGreen);
                    return;
                }
            
            // Any other failure ends in the same restart popup as a failed request.
            PopupManager.Instance().NewOkayPopup(ScriptLocalization.TXT_SCRIPTS_Connection_Issue, ScriptLocalization.TXT_SCRIPTS_Connection_CouldNotConnect,
                () =>
                {
                    StartSceneManager.RestartGame();
                });
            return;
        }

    }

    void Contact(int userID)
    {
    }

    /// <summary>
    /// Stores the chosen account's flare credentials, then retries the login with resolveConflict
    /// set. The game's own userID and password are left unchanged.
    /// </summary>
    public void AccountConflictResolved(flareUser chosenUser)
    {
        BlitzPlayerPrefs.SetString("flarePlatformUserID", chosenUser.platformUserId);
        BlitzPlayerPrefs.SetString("flarePass", chosenUser.password);

        AttemptLogin(BlitzPlayerPrefs.GetInt("userID", 0), BlitzPlayerPrefs.GetString("userPass", null), true);
    }

    #region CLASSES

    /// <summary>
    /// The reply to user.create. Newtonsoft fills members by name, so renaming a field stops it
    /// from being read.
    /// </summary>
    class newUserLoginObj
    {
        public bool success;
        public int loginType;
        public int userID;
        public string pass;

        public string flarePlatformUserID;
        public string flarePass;
        public string abTest;
    }

    /// <summary>
    /// The nested flare block of the login reply; Response_Login reads only its sessionId.
    /// </summary>
    class flareLoginResponse
    {
        public bool success;
        public int statusCode;
        public string platformUserId;
        public string password;
        public string status;
        public string sessionId;
        public string countryFromIp;
    }

    class flareErrorData
    {
        public bool success;
        public flareLoginData flare;
    }

    class flareLoginData
    {
        public string status;
        public string sessionId;
        public string countryFromIp;
        public flareUser user;
        public flareUser conflictingUser;
    }

    /// <summary>
    /// Public and serializable because AccountConflictResolved receives it from outside this class.
    /// </summary>
    [System.Serializable]
    public class flareUser
    {
        public string platformUserId;
        public string password;
    }

    /// <summary>
    /// error defaults to an empty string, and the ignore setting keeps that default when the reply
    /// sends null. code and errorCode are separate fields that select different branches in
    /// Response_Login.
    /// </summary>
    class LoginObj
    {
        public bool success;
        public aUser userData;
        public flareLoginResponse flare;
        public int errorCode;
        public int errorNum;
        public string error = string.Empty;
        //if cheating
        public int code;
        public long DBTime;

        public int guild_chat_update_time;
        public int guild_activity_log_update_time;
        public EventData eventData;

        public DungeonInfo dungeonInfo;

        public profileStatsObj stats;
        public GuildInfo guildInfo;
        public Dictionary<string, TieredGachaProgress> tiered_gachas;
        public Dictionary<string, ProgressionEventProgress> allProgressionEventProgress;
        public List<GuildGift> gGifts; 
    }

    /// <summary>
    /// Value-type fields read as 0 when missing and reference fields as null; Response_Login treats
    /// both as absent.
    /// </summary>
    class aUser
    {
        public int userID;
        public string username;
        public long exp;
        public Dictionary<int, int> keys;
        public Dictionary<int, Unit> units;
        public Dictionary<int, int> items;
        public Dictionary<int, long> currency;
        public Dictionary<int, Pet> pets;
       
        public DailyHeroPiece dailyHeroPieces;
        public DailyHeroPieceNew[] dailyHeroPiecesNew;
        public Dictionary<int, DataUsedStamina> stamina;
        public friendsObj[] friends;
        public int[] pvpDefenders;
        public int numTrophies;
        public int pvpDailyKills;
        public long pvpChestResetTS;
        public ActiveQuest[] activeQuests;
        public int[] ABGroups;
        public DailyShopHero dailyShopHero;
        public long creationTimestamp;
        public List<string> challengeEventBattleIDsCollected;
        public int guildId;

        public Dictionary<string, TieredGachaProgress> tiered_gacahs;
    }

    class loginGuildInfo
    {
        public bool success;
        public GuildInfo guildInfo;
    }

    /// <summary>
    /// One directed pair of class IDs; exp is the affinity that Response_Login adds into
    /// classFriendships.
    /// </summary>
    class friendsObj
    {
        public int classID1;
        public int classID2;
        public int exp;
    }
    #endregion
}
