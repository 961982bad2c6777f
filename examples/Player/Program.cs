// The start: does the Unity player's part (DESIGN.md, "The start: examples/Player").
// Points the client at the server, loads Welcome, runs 30 frames a second and takes commands from standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

var options = new System.Collections.Generic.Dictionary<string, string>();
for (int i = 0; i + 1 < args.Length; i += 2) options[args[i]] = args[i + 1];
if (options.TryGetValue("--prefs", out string prefs)) PlayerPrefs.FilePath = prefs;
if (options.TryGetValue("--mic", out string mic)) Microphone.WavFile = mic;
if (options.TryGetValue("--server", out string server))
{
    PlayerPrefs.SetString("ServerIP", server.Split(':')[0]);
    PlayerPrefs.SetInt("ServerPort", int.Parse(server.Split(':')[1]));
}

var lines = new BlockingCollection<string>();
new Thread(() =>
{
    for (string line; (line = Console.ReadLine()) != null;) lines.Add(line);
    lines.CompleteAdding();
}) { IsBackground = true }.Start();

Assembly.Load("Werewolf"); // the project's scripts, loaded as the Unity player loads them
UnityEngine.Player.Start("Welcome");
var clock = Stopwatch.StartNew();
double next = 0, resume = 0;
while (!UnityEngine.Player.QuitRequested)
{
    UnityEngine.Player.Frame();
    if (clock.Elapsed.TotalSeconds >= resume && lines.TryTake(out string line))
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length > 0 && words[0] == "quit") return;
        try { if (words.Length > 0) Command(words); }
        catch (Exception e) { Console.WriteLine("error: " + e.Message); }
    }
    else if (lines.IsCompleted && clock.Elapsed.TotalSeconds >= resume) return;
    next += 1.0 / 30;
    double rest = next - clock.Elapsed.TotalSeconds;
    if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
}

void Command(string[] words)
{
    string arg = words.Length > 2 ? words[2] : null;
    switch (words[0])
    {
        case "show":
            foreach (GameObject root in UnityEngine.Player.Roots) Show(root, root.name);
            break;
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
        case "wait":
            resume = clock.Elapsed.TotalSeconds + double.Parse(words[1]);
            break;
        default:
            Console.WriteLine("unknown command: " + words[0]);
            break;
    }
}

void Show(GameObject g, string path)
{
    if (!g.activeSelf) return;
    string line = path + " [" + string.Join(" ", g.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name)) + "]";
    if (g.GetComponents<Text>().FirstOrDefault() is Text text) line += " \"" + text.text.Replace("\n", "\\n") + "\"";
    if (g.GetComponents<InputField>().FirstOrDefault() is InputField input) line += " \"" + input.text + "\"";
    if (g.GetComponents<Toggle>().FirstOrDefault() is Toggle toggle) line += toggle.isOn ? " on" : " off";
    Console.WriteLine(line);
    foreach (Transform child in g.transform) Show(child.gameObject, path + "/" + child.name);
}

// An active object by its path from its root; never makes one.
GameObject Path(string path)
{
    string[] names = path.Split('/');
    GameObject g = UnityEngine.Player.Roots.FirstOrDefault(r => r.activeSelf && r.name == names[0]);
    foreach (string name in names.Skip(1))
        g = g?.transform.Cast<Transform>().Select(t => t.gameObject).FirstOrDefault(c => c.activeSelf && c.name == name);
    return g ?? throw new ArgumentException("no active object " + path);
}

// What a button's onClick set in the scene would call: SendMessage, the argument made the type the method takes.
void Call(GameObject g, string method, string arg)
{
    if (arg == null) { g.SendMessage(method); return; }
    Type type = g.GetComponents<MonoBehaviour>()
        .SelectMany(s => s.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Where(m => m.Name == method && m.GetParameters().Length == 1)
        .Select(m => m.GetParameters()[0].ParameterType).FirstOrDefault() ?? typeof(string);
    g.SendMessage(method, type.IsEnum ? Enum.Parse(type, arg) : Convert.ChangeType(arg, type));
}
