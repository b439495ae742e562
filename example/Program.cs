// The host: starts the game's server stand-in and points Data at it, builds the scene, loads it
// (or opens it in edit mode) and delivers the user's actions read from standard input.
//   dotnet run --project example -- [--platform desktop|android|amazon|iphone] [--edit]
//                                   [--prefs FILE] [--notification ID]
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        bool edit = false;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--platform": Commands.UsePlatform(args[++i]); break;
                case "--edit": edit = true; break;
                case "--prefs": PlayerPrefs.FilePath = Path.GetFullPath(args[++i]); break;
                case "--notification": UM_NotificationController.LaunchNotificationId = int.Parse(args[++i]); break;
                default: Console.Error.WriteLine("unknown argument " + args[i]); return 2;
            }
        }

        using (var server = new GameServer())
        {
            Data.SERVER_URL = server.BaseUrl;
            if (edit)
            {
                // The editor's working directory is the project's root, which holds Assets/Resources.
                Directory.CreateDirectory(Path.Combine(Environment.CurrentDirectory, "Assets", "Resources"));
            }

            Scene.Build();
            Host.Load(!edit);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                try
                {
                    Commands.Execute(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + (e.InnerException ?? e).Message);
                }
            }
        }
        return 0;
    }
}
