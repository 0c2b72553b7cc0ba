// The start: builds the scenes in code and runs the player on "Splash", reading typed commands
// (tap X, type X TEXT, back, wait SECONDS, look, quit) from the terminal.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        Player.Run("Splash", Console.In, Console.Out);
    }
}
