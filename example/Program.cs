/*
 * Starts the host with the ModMenu mod and the mod files named on the command line, in the game
 * language named there (English by default), then plays one frame per line of standard input.
 */
using System;
using System.Linq;
using SwarmKit.Host;

string[] mods = args.Where(a => a.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)).ToArray();
var host = new GameHost(args.Except(mods).FirstOrDefault() ?? "English");
host.Load(typeof(SwarmKit.ModMenu.ModMenuMod).Assembly.Location);
foreach (string path in mods)
{
    host.Load(path);
}
host.LoadScene("MainMenu", true);
Console.Write(host.Frame(""));
string line;
while ((line = Console.ReadLine()) != null)
{
    Console.Write(host.Frame(line));
}
host.Shutdown();
