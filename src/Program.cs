/*
 * Reads config.json from the working directory for an executable path, a folder to pick from and a
 * monitor index, then launches that executable with a command line telling it to open one
 * wallpaper file. The wallpaper is the first argument, or with --random a randomly chosen
 * project.json found anywhere under the configured folder. A numeric second argument overrides the
 * configured monitor index.
 */
using System;
using System.IO;
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace SetWallpaper
{
    class Program
    {
        static void Main(string[] args)
        {
            string configPath = "config.json";

            if (!File.Exists(configPath))
            {
                Console.WriteLine("Missing config.json.");
                return;
            }

            string wallpaperExePath = "";
            string wallpaperFolder = "";
            int monitorIndex = -1;

            try
            {
                JObject config = JObject.Parse(File.ReadAllText(configPath));
                wallpaperExePath = config["wallpaperExePath"]?.ToString();
                wallpaperFolder = config["randomizeFromFolder"]?.ToString() ?? "";
                // A missing monitorIndex stays -1, which later means no -monitor switch is passed.
                monitorIndex = config["monitorIndex"]?.ToObject<int>() ?? -1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to read config: " + ex.Message);
                return;
            }

            bool useRandom = args.Contains("--random");
            // With --random present, args[0] is ignored; if the folder then does not exist, the
            // path stays empty and the run ends at the blank check below.
            string wallpaperPath = (!useRandom && args.Length >= 1) ? args[0] : "";

            // Parse optional second argument for monitor index
            if (args.Length > 1 && int.TryParse(args[1], out int argMonitorIndex))
            {
                // This check also runs with --random, so "--random 1" selects monitor 1.
                monitorIndex = argMonitorIndex;
            }

            if (useRandom && Directory.Exists(wallpaperFolder))
            {
                string[] allWallpapers = Directory.GetFiles(wallpaperFolder, "project.json", SearchOption.AllDirectories);
                if (allWallpapers.Length == 0)
                {
                    Console.WriteLine("No wallpapers found in randomizeFromFolder.");
                    return;
                }

                Random rnd = new Random();
                // Next's upper bound is exclusive, so the index always falls inside the array.
                wallpaperPath = allWallpapers[rnd.Next(allWallpapers.Length)];
                Console.WriteLine("Randomly selected wallpaper: " + wallpaperPath);
            }

            if (string.IsNullOrWhiteSpace(wallpaperPath))
            {
                // Overwrites any earlier log.txt rather than appending.
                File.WriteAllText("log.txt", "No wallpaper path provided and no randomization folder set.\n");
                return;
            }

            // Quotes are removed so the path cannot end the quoted -file value early.
            string arguments = $"-control openWallpaper -file \"{wallpaperPath.Replace("\"", "")}\"";
            if (monitorIndex >= 0)
                arguments += $" -monitor {monitorIndex}";

            var psi = new ProcessStartInfo
            {
                FileName = wallpaperExePath,
                Arguments = arguments,
                UseShellExecute = false
            };

            try
            {
                // The program does not wait for the launched process, and launch errors are caught
                // below.
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to set wallpaper: " + ex.Message);
            }
        }
    }
}
