// The player's commands (DESIGN.md, "The start"): show, click, call, type; `wait` and `quit` belong to the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
    public static string Run(string[] words)
    {
        string arg = words.Length > 2 ? words[2] : null;
        switch (words[0])
        {
            case "show":
                var shown = new StringBuilder();
                foreach (var (name, root) in Steps(UnityEngine.Player.Roots)) Show(root, name, shown);
                return shown.ToString();
            case "click":
                foreach (IPointerClickHandler handler in Path(words[1]).GetComponents<IPointerClickHandler>())
                    handler.OnPointerClick(new PointerEventData());
                break;
            case "call":
                string[] call = arg.Split(' ', 2);
                Call(Path(words[1]), call[0], call.Length > 1 ? call[1] : null);
                break;
            case "type":
                Path(words[1]).GetComponents<InputField>().First().text = arg ?? "";
                break;
            default:
                return "unknown command: " + words[0] + "\n";
        }
        return "";
    }

    static void Show(GameObject g, string path, StringBuilder shown)
    {
        string line = path + " [" + string.Join(" ", g.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name)) + "]";
        if (g.GetComponents<Text>().FirstOrDefault() is Text text) line += " \"" + text.text.Replace("\n", "\\n") + "\"";
        if (g.GetComponents<InputField>().FirstOrDefault() is InputField input) line += " \"" + input.text + "\"";
        if (g.GetComponents<Toggle>().FirstOrDefault() is Toggle toggle) line += toggle.isOn ? " on" : " off";
        shown.AppendLine(line);
        foreach (var (name, child) in Steps(Children(g))) Show(child, path + "/" + name, shown);
    }

    static IEnumerable<GameObject> Children(GameObject g) => g.transform.Cast<Transform>().Select(t => t.gameObject);

    // The active ones of these objects with their step in a path: the name, and a later one of the same name with its place (NAME#2).
    static IEnumerable<(string, GameObject)> Steps(IEnumerable<GameObject> objects)
    {
        var seen = new Dictionary<string, int>();
        foreach (GameObject g in objects.Where(o => o.activeSelf))
        {
            int place = seen[g.name] = seen.GetValueOrDefault(g.name) + 1;
            yield return (place > 1 ? g.name + "#" + place : g.name, g);
        }
    }

    // An active object by its path from its root; never makes one.
    public static GameObject Path(string path)
    {
        GameObject g = null;
        IEnumerable<GameObject> level = UnityEngine.Player.Roots;
        foreach (string name in path.Split('/'))
        {
            g = Steps(level).FirstOrDefault(s => s.Item1 == name).Item2;
            if (g == null) break;
            level = Children(g);
        }
        return g ?? throw new ArgumentException("no active object " + path);
    }

    // What a button's onClick set in the scene would call: SendMessage, the argument made the type the method takes.
    static void Call(GameObject g, string method, string arg)
    {
        if (arg == null) { g.SendMessage(method); return; }
        Type type = g.GetComponents<MonoBehaviour>()
            .SelectMany(s => s.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(m => m.Name == method && m.GetParameters().Length == 1)
            .Select(m => m.GetParameters()[0].ParameterType).FirstOrDefault() ?? typeof(string);
        g.SendMessage(method, type.IsEnum ? Enum.Parse(type, arg) : Convert.ChangeType(arg, type));
    }
}
