/*
 * Runs the built SetWallpaper program as a child process in a per-test temporary folder and checks
 * its standard output, plus any log.txt it writes. Each test writes a config.json first, usually
 * starting from the Exe prefix, which points wallpaperExePath at the stubs/wallpaper64 path.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace SetWallpaper.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// An unfinished JSON object ending in a comma, so every use must append at least one more
        /// property and the closing brace.
        /// </summary>
        static readonly string Exe = "{\"wallpaperExePath\":\"" + Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/wallpaper64")) + "\",";
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own empty folder.
        /// </summary>
        readonly string dir = Directory.CreateTempSubdirectory().FullName;

        // Runs the built program in a fresh folder; returns its output, the stand-in's line included, and log.txt.
        string Run(string config, params string[] args)
        {
            // A null config writes no config.json, which the missing-config case needs.
            if (config != null)
                File.WriteAllText(Path.Combine(dir, "config.json"), config);
            var psi = new ProcessStartInfo("dotnet", [Path.Combine(AppContext.BaseDirectory, "SetWallpaper.dll"), .. args]) { WorkingDirectory = dir, RedirectStandardOutput = true };
            // ReadToEnd returns only once the child closes stdout.
            string output = Process.Start(psi).StandardOutput.ReadToEnd();
            string log = Path.Combine(dir, "log.txt");
            // The "log.txt: " marker lets StartsWith match logged errors when stdout is empty.
            return File.Exists(log) ? output + "log.txt: " + File.ReadAllText(log) : output;
        }

        [Fact]
        public void OpensNamedWallpaper()
        {
            // The argument "1" reaches -monitor instead of the configured 3, and the embedded
            // quote is absent from the file argument.
            string output = Run(Exe + "\"monitorIndex\":3}", "my\" walls/project.json", "1");
            Assert.EndsWith("\"-file\" \"my walls/project.json\" \"-monitor\" \"1\"\n", output);
        }

        [Fact]
        public void OpensRandomWallpaper()
        {
            Directory.CreateDirectory(Path.Combine(dir, "walls/a/b"));
            File.WriteAllText(Path.Combine(dir, "walls/a/b/project.json"), "{}");
            // A single project.json under walls makes the random pick predictable.
            string output = Run(Exe + "\"randomizeFromFolder\":\"walls\"}", "--random");
            Assert.StartsWith("Randomly selected wallpaper: walls/a/b/project.json\n", output);
            Assert.EndsWith("wallpaper64 \"-control\" \"openWallpaper\" \"-file\" \"walls/a/b/project.json\"\n", output);
        }

        [Theory]
        [InlineData(null, null, "Missing config.json.")]
        [InlineData("{\"monitorIndex\":\"x\"}", null, "Failed to read config: ")]
        [InlineData("{\"randomizeFromFolder\":\".\"}", "--random", "No wallpapers found in randomizeFromFolder.")]
        [InlineData("{}", null, "log.txt: No wallpaper path provided and no randomization folder set.")]
        [InlineData("{\"randomizeFromFolder\":\"none\"}", "--random", "log.txt: No wallpaper path provided and no randomization folder set.")]
        [InlineData("{\"wallpaperExePath\":\"none\"}", "a/project.json", "Failed to set wallpaper: ")]
        public void ReportsErrors(string config, string arg, string expected)
        {
            Assert.StartsWith(expected, Run(config, arg == null ? [] : [arg]));
        }
    }
}
