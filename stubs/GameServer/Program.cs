// Stand-in for the game server: the console program around GameServer (game port and voice port + 1).
using System;
using System.Threading;

int port = 6060;
for (int i = 0; i + 1 < args.Length; i++)
    if (args[i] == "--port") port = int.Parse(args[i + 1]);
bool gcloud = Array.IndexOf(args, "--gcloud") >= 0;

var server = new GameServer(port, gcloud);
server.Start();
Console.WriteLine("game server on 127.0.0.1:{0}, voice on {1}", port, gcloud ? "GCloud" : "127.0.0.1:" + (port + 1));
Console.WriteLine("commands: push MESSAGE [@USERID] field=value ..., end TABLE WINNER");
string line;
while ((line = Console.ReadLine()) != null)
    server.Console(line);
Thread.Sleep(Timeout.Infinite);
