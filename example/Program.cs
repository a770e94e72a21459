using System;
using UnityPlayer;

/// <summary>
/// The start: builds the home scene and hands over to the player, which reads its commands from
/// standard input. "--screen WIDTHxHEIGHT" sets the screen size (1280x720 by default); "fight"
/// runs the fight kit's example instead.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--screen" && i + 1 < args.Length)
            {
                string[] size = args[i + 1].Split('x');
                Player.SetScreenSize(int.Parse(size[0]), int.Parse(size[1]));
            }
        }
        if (Array.IndexOf(args, "fight") >= 0)
        {
            return FightKitExample.Run(Console.Out);
        }
        Player.RegisterScene(HomeScene.Name, HomeScene.Build);
        Player.Start(HomeScene.Name);
        Player.Run(Console.In, Console.Out);
        return 0;
    }
}
