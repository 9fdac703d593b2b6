using System;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// Story cutscenes (the BattleStory table). A battle story plays at a wave's start (position
    /// 0) or end (position 1); wave -1 is before the battle. Event stories are found by their
    /// event story ID instead of a battle, village stories by their storyType, tutorial stories by
    /// name. A story stops playing once the user holds its hide key.
    /// </summary>
    public static class StoryDB
    {
        public enum storyType
        {
            none,
            villageWorldMap,
        }

        [Serializable]
        public class StoryLine
        {
            /// <summary>Localization term of the speaker's name.</summary>
            public string speaker;
            /// <summary>Sprite of the speaker.</summary>
            public string avatar;
            /// <summary>Localization term of the line.</summary>
            public string text;
            /// <summary>0 speaks from the left, 1 from the right.</summary>
            public int side;
        }

        [Serializable]
        public class BattleStory : GSStaticData<BattleStory>
        {
            public int storyID;
            public int battleID;
            public int wave;
            public int position;
            public int hideKey;
            public int eventStoryID;
            /// <summary>Village story kind ("villageWorldMap"); empty for other stories.</summary>
            public string villageStory;
            /// <summary>Tutorial story name ("Level 5"); empty for other stories.</summary>
            public string name;
            public StoryLine[] lines;

            public BattleStory()
            {
            }

            public BattleStory(int storyID, int battleID, int wave, int position, int hideKey, int eventStoryID, StoryLine[] lines)
            {
                this.storyID = storyID;
                this.battleID = battleID;
                this.wave = wave;
                this.position = position;
                this.hideKey = hideKey;
                this.eventStoryID = eventStoryID;
                this.lines = lines;
            }
        }

        private static Dictionary<int, BattleStory> s_ByStoryID;

        public static void Init()
        {
            s_ByStoryID = new Dictionary<int, BattleStory>();
            foreach (BattleStory story in GSStaticData<BattleStory>.data.Values)
            {
                s_ByStoryID[story.storyID] = story;
            }
        }

        public static void Reset()
        {
            s_ByStoryID = null;
        }

        /// <summary>
        /// Null for an unknown story.
        /// </summary>
        public static BattleStory ByID(int storyID)
        {
            if (s_ByStoryID == null)
            {
                Init();
            }
            BattleStory story;
            return s_ByStoryID.TryGetValue(storyID, out story) ? story : null;
        }

        public static bool BattleWaveHasPreCutscene(int battleID, int wave, int position)
        {
            return GetStoryEntry(battleID, wave, position) != null;
        }

        /// <summary>
        /// The battle's story at that wave and position: a tutorial story queued for this battle
        /// first, else a table story; null when there is none.
        /// </summary>
        public static BattleStory GetStoryEntry(int battleID, int wave, int position)
        {
            foreach (BattleStory story in IntroTutorialManager.queuedBattleStories)
            {
                if (story.battleID == battleID && story.wave == wave && story.position == position)
                {
                    return story;
                }
            }
            foreach (BattleStory story in GSStaticData<BattleStory>.data.Values)
            {
                if (story.eventStoryID <= 0 && story.battleID == battleID && story.wave == wave && story.position == position)
                {
                    return story;
                }
            }
            return null;
        }

        /// <summary>
        /// The event story's entry at that wave and position; null when there is none.
        /// </summary>
        public static BattleStory GetEventStoryEntry(int eventStoryID, int wave, int position)
        {
            foreach (BattleStory story in GSStaticData<BattleStory>.data.Values)
            {
                if (story.eventStoryID == eventStoryID && story.wave == wave && story.position == position)
                {
                    return story;
                }
            }
            return null;
        }

        /// <summary>
        /// The first village story of that kind whose hide key the user lacks; null when there is
        /// none.
        /// </summary>
        public static BattleStory CheckForVillageStory(storyType type)
        {
            string typeName = type.ToString();
            foreach (BattleStory story in GSStaticData<BattleStory>.data.Values)
            {
                if (story.villageStory == typeName && !BlitzHelper.currentUser.HasKey(story.hideKey))
                {
                    return story;
                }
            }
            return null;
        }

        /// <summary>
        /// Plays the named tutorial story once: when it exists and the user lacks its hide key, the
        /// story popup opens, the key is granted and onDone runs when the popup closes; otherwise
        /// onDone runs at once.
        /// </summary>
        public static void DoTutorialStoryIfNotDone(string storyName, Action onDone)
        {
            BattleStory found = null;
            foreach (BattleStory story in GSStaticData<BattleStory>.data.Values)
            {
                if (story.name == storyName)
                {
                    found = story;
                    break;
                }
            }
            if (found == null || BlitzHelper.currentUser.HasKey(found.hideKey))
            {
                if (onDone != null)
                {
                    onDone();
                }
                return;
            }
            if (found.hideKey > 0)
            {
                ServerManager.Instance.SendMSG_addKey(found.hideKey, false);
            }
            PopupManager.Instance().NewStoryPopup(found, onDone);
        }
    }
}
