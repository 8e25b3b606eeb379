// The start: plays the game in the mode of the first argument (Vs, VsOnline, Reward, Gift), one line
// of standard input at a time (see GameScene.Input), printing after each what the screen shows.
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        PlayerAiming aiming = GameScene.Build(args.Length > 0 ? (GameMode)Enum.Parse(typeof(GameMode), args[0]) : GameMode.Vs);
        Console.WriteLine(GameScene.Show(aiming));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
            GameScene.Input(aiming, line);
            Console.WriteLine(GameScene.Show(aiming));
        }
    }
}
