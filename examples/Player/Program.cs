// The start: does the Unity player's part (DESIGN.md, "The start: examples/Player").
// Points the client at the server, loads Welcome, runs 30 frames a second and takes commands from standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;

var options = new Dictionary<string, string>();
// Arguments are read as name/value pairs; a trailing name with no value is ignored, and a repeated
// name keeps its last value.
for (int i = 0; i + 1 < args.Length; i += 2) options[args[i]] = args[i + 1];
if (options.TryGetValue("--prefs", out string prefs)) PlayerPrefs.FilePath = prefs;
if (options.TryGetValue("--mic", out string mic)) Microphone.WavFile = mic;
// Never AppConfig's fixed address: the server stand-in on this machine unless another is named.
string server = options.GetValueOrDefault("--server", "127.0.0.1:6060");
// The value must be host:port; without a colon, the [1] index on the next line throws before the
// player starts.
PlayerPrefs.SetString("ServerIP", server.Split(':')[0]);
PlayerPrefs.SetInt("ServerPort", int.Parse(server.Split(':')[1]));
if (options.TryGetValue("--uri", out string uri)) DataRuntime.OpenUri = uri; // the link the app was opened with, as the platform hands it

var lines = new BlockingCollection<string>();
new Thread(() =>
{
    // Standard input is read on its own thread so a blocked ReadLine does not stall frames;
    // CompleteAdding marks the end of input.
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
    // At most one command runs per frame, and none until a pending wait has elapsed.
    if (clock.Elapsed.TotalSeconds >= resume && lines.TryTake(out string line))
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length > 0 && words[0] == "quit") return;
        try
        {
            // "wait 2.5" holds further commands for 2.5 seconds while frames keep running; a
            // missing number lands in the catch below.
            if (words.Length > 0 && words[0] == "wait") resume = clock.Elapsed.TotalSeconds + double.Parse(words[1]);
            else if (words.Length > 0) Console.Write(Commands.Run(words));
        }
        catch (Exception e) { Console.WriteLine("error: " + e.Message); }
    }
    else if (lines.IsCompleted && clock.Elapsed.TotalSeconds >= resume) return;
    // The target advances in fixed steps, so a late frame shortens the next sleep instead of
    // shifting the whole schedule.
    next += 1.0 / 30;
    double rest = next - clock.Elapsed.TotalSeconds;
    if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
}
