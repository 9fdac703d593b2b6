// The host's part: what Unity itself does to start and drive the game, and the commands a person (or a test) uses
// to play it: frames N, wait SECONDS, press PATH, call TYPE[@PATH] METHOD [ARGS...], type PATH TEXT, show, quit.
// A PATH is a GameObject's path from its root, '/'-separated, as GameObject.Find takes it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    private static GameServer.Server s_Server;
    private static bool s_SetEndpoints;

    // Set by the quit command.
    public static bool QuitRequested { get; private set; }

    // Starts the game server stand-in unless GAME_ENDPOINTS_URL names a server, points Application.persistentDataPath
    // at a folder "save" under the current folder unless UNITY_PERSISTENT_DATA_PATH is set, registers the scene table
    // and loads the first scene (one frame runs: the scene is built and its scripts started).
    public static void Start(string firstScene = "real_start_scene")
    {
        QuitRequested = false;
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")))
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.GetFullPath("save"));
        }
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_ENDPOINTS_URL")))
        {
            int port;
            int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port);
            // The server keeps its players in the save folder, so that a second start logs the same player in.
            s_Server = GameServer.Server.Start(port, Path.Combine(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH"), "server-state.json"));
            Environment.SetEnvironmentVariable("GAME_ENDPOINTS_URL", s_Server.BaseUrl.TrimEnd('/') + "/endpoints");
            s_SetEndpoints = true;
        }
        Engine.Reset();
        Scenes.Register();
        SceneManager.LoadScene(firstScene);
        Engine.Frame();
    }

    // Stops the server stand-in it started (and forgets the address it set).
    public static void Stop()
    {
        if (s_Server != null)
        {
            s_Server.Stop();
            s_Server = null;
        }
        if (s_SetEndpoints)
        {
            Environment.SetEnvironmentVariable("GAME_ENDPOINTS_URL", null);
            s_SetEndpoints = false;
        }
    }

    // Runs one command; prints its output and returns it.
    public static string Execute(string commandLine)
    {
        StringBuilder output = new StringBuilder();
        string line = (commandLine ?? "").Trim();
        int space = line.IndexOf(' ');
        string command = space < 0 ? line : line.Substring(0, space);
        string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
        try
        {
            switch (command)
            {
                case "":
                    break;
                case "frames":
                    Engine.RunFrames(int.Parse(rest, CultureInfo.InvariantCulture));
                    break;
                case "wait":
                    Engine.RunFor(float.Parse(rest, CultureInfo.InvariantCulture));
                    break;
                case "press":
                    Press(Unquote(rest), output);
                    break;
                case "type":
                    List<string> parts = Split(rest, 2);
                    Type(parts.Count > 0 ? parts[0] : "", parts.Count > 1 ? parts[1] : "", output);
                    break;
                case "call":
                    Call(Split(rest, int.MaxValue), output);
                    break;
                case "show":
                    Show(output);
                    break;
                case "quit":
                    QuitRequested = true;
                    break;
                default:
                    output.AppendLine("unknown command: " + command);
                    break;
            }
        }
        catch (Exception e)
        {
            output.AppendLine(command + ": " + e.GetBaseException().Message);
        }
        Console.Out.Write(output.ToString());
        return output.ToString();
    }

    // ---- commands ----

    private static void Press(string path, StringBuilder output)
    {
        Button button = Active<Button>(path);
        if (button == null)
        {
            // A Toggle flips, as a press on it does.
            Toggle toggle = Active<Toggle>(path);
            if (toggle != null)
            {
                toggle.isOn = !toggle.isOn;
                return;
            }
            output.AppendLine("press: no active, interactable Button or Toggle at " + path);
            return;
        }
        button.onClick.Invoke();
    }

    private static void Type(string path, string text, StringBuilder output)
    {
        InputField field = Active<InputField>(path);
        if (field == null)
        {
            // A Dropdown takes the option whose text is TEXT, else the first that contains it, else the option
            // at that index.
            Dropdown dropdown = Active<Dropdown>(path);
            if (dropdown != null)
            {
                int index = dropdown.options.FindIndex(o => string.Equals(o.text, text, StringComparison.OrdinalIgnoreCase));
                index = index >= 0 ? index : dropdown.options.FindIndex(o => o.text != null && o.text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
                if (index < 0 && !int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
                {
                    output.AppendLine("type: no option " + text + " at " + path);
                    return;
                }
                dropdown.value = index;
                return;
            }
            output.AppendLine("type: no active InputField or Dropdown at " + path);
            return;
        }
        field.ActivateInputField();
        field.text = text;
        field.DeactivateInputField();
    }

    // A public method of the active component of that type (FindObjectOfType, or the singleton's Instance), else a
    // public static method of the type; the arguments are converted to the parameters' types (a GameObject or component is given by its path),
    // optional parameters left out take their defaults.
    // A result is printed.
    private static void Call(List<string> words, StringBuilder output)
    {
        if (words.Count < 2)
        {
            output.AppendLine("call: TYPE METHOD [ARGS...]");
            return;
        }
        // TYPE@PATH: the component of that type at that path, where several of the type are on screen (GameObject@PATH: the object).
        string[] typeAt = words[0].Split(new[] { '@' }, 2);
        System.Type type = FindType(typeAt[0]);
        if (type == null)
        {
            output.AppendLine("call: no type " + words[0]);
            return;
        }
        List<string> args = words.GetRange(2, words.Count - 2);
        Object target = typeof(Object).IsAssignableFrom(type) ? Object.FindObjectOfType(type) : null;
        if (typeAt.Length > 1)
        {
            List<GameObject> found = FindAll(typeAt[1]);
            target = found.Count == 0 ? null : type == typeof(GameObject) ? found[0] : (Object)found[0].GetComponent(type);
        }
        PropertyInfo instance = type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
        if (target == null && instance != null && instance.PropertyType == type)
        {
            // A singleton is made on first use, as the game's own callers reach it.
            target = (Object)instance.GetValue(null);
        }
        BindingFlags flags = target != null ? BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static : BindingFlags.Public | BindingFlags.Static;
        foreach (MethodInfo m in type.GetMethods(flags))
        {
            object[] values;
            if (m.Name != words[1] || !Convert(m.GetParameters(), args, out values))
            {
                continue;
            }
            object result = m.Invoke(m.IsStatic ? null : target, values);
            if (m.ReturnType != typeof(void))
            {
                output.AppendLine(result == null ? "null" : System.Convert.ToString(result, CultureInfo.InvariantCulture));
            }
            return;
        }
        output.AppendLine("call: no " + (target != null ? "" : "static ") + "method " + words[1] + " of " + type.Name + " for " + args.Count + " argument(s)"
            + (target == null && typeof(Component).IsAssignableFrom(type) ? " (no active " + type.Name + ")" : ""));
    }

    // The active Texts of the loaded scenes in hierarchy order, each "path: text".
    private static void Show(StringBuilder output)
    {
        foreach (GameObject root in Engine.RootObjects())
        {
            foreach (Text text in root.GetComponentsInChildren<Text>())
            {
                if (text.isActiveAndEnabled)
                {
                    output.AppendLine(PathOf(text.transform) + ": " + text.text.Replace("\n", "\\n"));
                }
            }
        }
    }

    // ---- helpers ----

    private static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    // Every object of the loaded scenes at the path (names may repeat), active ones first.
    private static List<GameObject> FindAll(string path)
    {
        List<GameObject> found = new List<GameObject>();
        string[] names = path.Trim('/').Split('/');
        foreach (GameObject root in Engine.RootObjects())
        {
            Collect(root.transform, names, 0, found);
        }
        found.Sort((a, b) => b.activeInHierarchy.CompareTo(a.activeInHierarchy));
        return found;
    }

    // The first active, interactable T at the path, else null.
    private static T Active<T>(string path) where T : Selectable
    {
        foreach (GameObject go in FindAll(path))
        {
            T t = go.GetComponent<T>();
            if (t != null && t.IsActive() && t.IsInteractable())
            {
                return t;
            }
        }
        return null;
    }

    private static void Collect(Transform t, string[] names, int index, List<GameObject> found)
    {
        if (t.name != names[index])
        {
            return;
        }
        if (index == names.Length - 1)
        {
            found.Add(t.gameObject);
            return;
        }
        foreach (Transform child in t)
        {
            Collect(child, names, index + 1, found);
        }
    }

    private static System.Type FindType(string name)
    {
        System.Type game = typeof(StartSceneManager).Assembly.GetType(name);
        if (game != null)
        {
            return game;
        }
        foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
        {
            foreach (System.Type t in a.GetTypes())
            {
                if (t.Name == name || t.FullName == name)
                {
                    return t;
                }
            }
        }
        return null;
    }

    private static bool Convert(ParameterInfo[] parameters, List<string> args, out object[] values)
    {
        values = new object[parameters.Length];
        // Optional parameters left out take their defaults.
        if (args.Count > parameters.Length || (args.Count < parameters.Length && !parameters[args.Count].IsOptional))
        {
            return false;
        }
        for (int i = 0; i < parameters.Length; i++)
        {
            System.Type t = parameters[i].ParameterType;
            if (i >= args.Count)
            {
                values[i] = parameters[i].DefaultValue;
                continue;
            }
            try
            {
                if (t == typeof(string))
                {
                    values[i] = args[i];
                }
                else if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
                {
                    // The GameObject at that path (an active one first), or its component of that type.
                    List<GameObject> found = FindAll(args[i]);
                    if (found.Count == 0)
                    {
                        return false;
                    }
                    values[i] = t == typeof(GameObject) ? (object)found[0] : found[0].GetComponent(t);
                    if (values[i] == null)
                    {
                        return false;
                    }
                }
                else if (t.IsEnum)
                {
                    values[i] = Enum.Parse(t, args[i], true);
                }
                else if (t == typeof(Character))
                {
                    // A hero of the player, by its unit id.
                    values[i] = BlitzHelper.currentUser.units[int.Parse(args[i], CultureInfo.InvariantCulture)];
                }
                else if (t == typeof(Skill))
                {
                    // A skill of a hero of the player: UNITID:INDEX.
                    string[] skill = args[i].Split(':');
                    values[i] = BlitzHelper.currentUser.units[int.Parse(skill[0], CultureInfo.InvariantCulture)].skills[int.Parse(skill[1], CultureInfo.InvariantCulture)];
                }
                else
                {
                    values[i] = System.Convert.ChangeType(args[i], t, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        return true;
    }

    // Words separated by spaces; "double quotes" keep spaces; the last of max words takes the rest of the line.
    private static List<string> Split(string text, int max)
    {
        List<string> words = new List<string>();
        int i = 0;
        while (i < text.Length)
        {
            while (i < text.Length && text[i] == ' ')
            {
                i++;
            }
            if (i >= text.Length)
            {
                break;
            }
            if (words.Count == max - 1)
            {
                words.Add(Unquote(text.Substring(i).Trim()));
                break;
            }
            int end;
            if (text[i] == '"')
            {
                end = text.IndexOf('"', i + 1);
                end = end < 0 ? text.Length : end;
                words.Add(text.Substring(i + 1, end - i - 1));
                i = end + 1;
            }
            else
            {
                end = text.IndexOf(' ', i);
                end = end < 0 ? text.Length : end;
                words.Add(text.Substring(i, end - i));
                i = end;
            }
        }
        return words;
    }

    private static string Unquote(string text)
    {
        return text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;
    }
}
