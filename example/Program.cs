using System;
using UnityEngine;

namespace AudioGame.Example
{
    /// <summary>
    /// Starts the game scene "Main" and plays it from typed commands, one a line, until quit or the end of input.
    /// </summary>
    public static class Program
    {
        private const string Commands = "left, right, confirm, hint, next, previous, go, pause, back, quit, wait N";

        public static void Main()
        {
            Console.WriteLine($"AudioGame. Commands: {Commands}");
            MainScene.StartUp();
            MainScene.Load();
            Host.RunSeconds(MainScene.SecondsPerCommand * 3);

            string line;
            while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine($"> {line}");
                if (!MainScene.Send(line))
                {
                    Console.WriteLine($"Unknown command '{line}'. Commands: {Commands}");
                }
            }
        }
    }
}
