using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// Battle maps (the MapItem table): the scene asset, the weather skill and the map rule.
    /// </summary>
    public static class MapDB
    {
        [System.Serializable]
        public class MapItem : GSStaticData<MapItem>
        {
            public string name;
            public string assetName;
            public string weatherSkillID;
            /// <summary>Rounds the weather lasts; negative for the whole battle.</summary>
            public int weatherDuration;
            /// <summary>Tooltip ID of the map's rule; empty when the map has none.</summary>
            public string rule;

            public bool HasRuleToShow()
            {
                return !string.IsNullOrEmpty(rule);
            }
        }

        public static Dictionary<string, MapItem> getAllMaps()
        {
            return GSStaticData<MapItem>.data;
        }

        /// <summary>
        /// The map with that ID, else the first map with that name, else null.
        /// </summary>
        public static MapItem getMap(string mapIDOrName)
        {
            if (string.IsNullOrEmpty(mapIDOrName))
            {
                return null;
            }
            MapItem map;
            if (GSStaticData<MapItem>.data.TryGetValue(mapIDOrName, out map))
            {
                return map;
            }
            foreach (MapItem item in GSStaticData<MapItem>.data.Values)
            {
                if (item.name == mapIDOrName)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Holds no cache of its own.
        /// </summary>
        public static void Reset()
        {
        }
    }
}
