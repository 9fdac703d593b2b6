// The game server stand-in's data: the static tables (data/tables/<Table>.json, each a JSON array
// of rows), the asset bundle listings (data/bundles/<name>.json; `bindata` is built from the tables)
// and the new-user template (data/newUser.json). Read once at start and never changed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal class GameData
    {
        private readonly Dictionary<string, JArray> m_Tables = new Dictionary<string, JArray>();
        private readonly Dictionary<string, string> m_Bundles = new Dictionary<string, string>();

        public readonly JObject NewUser;

        public GameData(string folder)
        {
            foreach (string file in Directory.GetFiles(Path.Combine(folder, "tables"), "*.json"))
            {
                m_Tables[Path.GetFileNameWithoutExtension(file)] = JArray.Parse(File.ReadAllText(file));
            }
            foreach (string file in Directory.GetFiles(Path.Combine(folder, "bundles"), "*.json"))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                m_Bundles[name] = Listing(name, JObject.Parse(File.ReadAllText(file)));
            }
            JObject bindata = new JObject();
            JObject assets = new JObject();
            foreach (KeyValuePair<string, JArray> table in m_Tables)
            {
                JObject asset = new JObject();
                asset["type"] = "TextAsset";
                asset["text"] = table.Value.ToString(Formatting.None);
                assets[table.Key] = asset;
            }
            bindata["assets"] = assets;
            m_Bundles["bindata"] = Listing("bindata", bindata);

            NewUser = JObject.Parse(File.ReadAllText(Path.Combine(folder, "newUser.json")));
            foreach (JToken unit in NewUser["units"])
            {
                if (Row("GSCharacter", "classID", (int)unit["classID"]) == null)
                {
                    throw new InvalidDataException("newUser.json: classID " + unit["classID"] + " is not in GSCharacter");
                }
            }
            foreach (JToken pet in NewUser["pets"])
            {
                if (Row("GSPet", "id", (string)pet["id"]) == null)
                {
                    throw new InvalidDataException("newUser.json: pet " + pet["id"] + " is not in GSPet");
                }
            }
        }

        /// <summary>
        /// The bundle listing; a bundle not in the data is served as an empty listing.
        /// </summary>
        public string Bundle(string name)
        {
            string listing;
            if (m_Bundles.TryGetValue(name, out listing))
            {
                return listing;
            }
            if (name == "manifest")
            {
                // The size in bytes of every bundle, read by the game's bundle managers when they start.
                JObject sizes = new JObject();
                foreach (KeyValuePair<string, string> bundle in m_Bundles)
                {
                    sizes[bundle.Key] = System.Text.Encoding.UTF8.GetByteCount(bundle.Value);
                }
                return sizes.ToString(Formatting.None);
            }
            if (!Regex.IsMatch(name, "^[A-Za-z0-9_.-]+$"))
            {
                throw new ArgumentException("bad bundle name " + name);
            }
            return Listing(name, new JObject());
        }

        private static string Listing(string name, JObject bundle)
        {
            JObject listing = new JObject();
            listing["name"] = name;
            listing["assets"] = bundle["assets"] ?? new JObject();
            listing["scenes"] = bundle["scenes"] ?? new JArray();
            return listing.ToString(Formatting.None);
        }

        public IEnumerable<JObject> Rows(string table)
        {
            JArray rows;
            return m_Tables.TryGetValue(table, out rows) ? rows.Cast<JObject>() : Enumerable.Empty<JObject>();
        }

        public JObject Row(string table, string field, JToken value)
        {
            return Rows(table).FirstOrDefault(row => JToken.DeepEquals(row[field], value));
        }

        /// <summary>
        /// The account level for the exp, from the AccountLevelObj table (1 when none is reached).
        /// </summary>
        public int AccountLevel(long exp)
        {
            int level = 1;
            foreach (JObject row in Rows("AccountLevelObj"))
            {
                if (exp >= (long)row["exp"])
                {
                    level = Math.Max(level, (int)row["level"]);
                }
            }
            return level;
        }
    }
}
