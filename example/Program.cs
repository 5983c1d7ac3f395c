// The start: boots the game as the Unity player would, then reads typed commands until end of input.
using System;
using System.IO;

namespace GameHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string saveFolder = Path.GetFullPath(args.Length > 0 ? args[0] : "save");
            Directory.CreateDirectory(saveFolder);
            Console.WriteLine("Save folder: " + saveFolder);
            Game.Boot(saveFolder);
            Commands.Run(Console.In, Console.Out);
            Game.Quit();
            return 0;
        }
    }
}
