// The start: plays the game in the mode of the first argument (Vs, VsOnline, Reward, Gift; then, as
// the level would set them, the wind and the target's distance), one line of standard input at a
// time (see GameScene.Input), printing after each what the screen shows.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        // Enum.Parse is case-sensitive and throws on an unknown mode name. With no arguments the
        // game plays Vs.
        PlayerAiming aiming = GameScene.Build(args.Length > 0 ? (GameMode)Enum.Parse(typeof(GameMode), args[0]) : GameMode.Vs);
        if (args.Length > 1) GameVar.airSpeed = float.Parse(args[1], CultureInfo.InvariantCulture);
        // Only z, the distance, comes from the argument; x and y keep the target's usual place.
        if (args.Length > 2) aiming.targetTransform.position = new Vector3(GameScene.TARGET.x, GameScene.TARGET.y, float.Parse(args[2], CultureInfo.InvariantCulture));
        Console.WriteLine(GameScene.Show(aiming));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Blank lines and lines starting with # are skipped without printing the screen again.
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
            GameScene.Input(aiming, line);
            Console.WriteLine(GameScene.Show(aiming));
        }
    }
}
