/*
 * Drives the built example game as a child dotnet process, one process per Run: the commands go in
 * on standard input and the run's standard output is returned. Each GameRun owns a temporary JSON
 * file, handed to the game through PLAYERPREFS_FILE, that stands in for PlayerPrefs. The
 * constructor or NewPlayer prepares that file before any Run, and Owning builds prefs with
 * monsters and a profile for the constructor. Between Runs the file carries whatever the game
 * saved, and the accessors reread it on every call. ScreenText splits output into screens and
 * finds an object's line in the last one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A player of the game's start (example/), with a PlayerPrefs file of its own: each Run is one
    /// start of the program, fed the player's commands.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        /// <summary>
        /// Both prefixes end in "/", so a test appends a child name: Menu + "arena" gives
        /// "Canvas/HomeSceneMainMenuView/arena".
        /// </summary>
        public const string Menu = "Canvas/HomeSceneMainMenuView/";
        public const string Lab = "Canvas/CompoundView/";

        /// <summary>
        /// The GUID gives each GameRun its own file: Runs of one GameRun share saved prefs, while
        /// separate GameRuns share none.
        /// </summary>
        public string PrefsFile { get; } = Path.Combine(Path.GetTempPath(), "lab-test-" + Guid.NewGuid().ToString("N") + ".json");
        public int ExitCode { get; private set; }

        /// <summary>A player with these PlayerPrefs; "guide" 1 (tutorial done) unless given.</summary>
        public GameRun(Dictionary<string, object> prefs = null)
        {
            prefs = prefs ?? new Dictionary<string, object>();
            // A caller's own "guide" value is kept, so passing ["guide"] = 0 leaves the tutorial
            // unfinished.
            if (!prefs.ContainsKey("guide"))
            {
                prefs["guide"] = 1;
            }
            File.WriteAllText(PrefsFile, JsonSerializer.Serialize(prefs));
        }

        /// <summary>A new player: no PlayerPrefs at all.</summary>
        public static GameRun NewPlayer()
        {
            var run = new GameRun();
            // The path stays set after the delete, so the game is pointed at a file that does not
            // exist.
            File.Delete(run.PrefsFile);
            return run;
        }

        /// <summary>Owned monsters by slot key, such as ("Team_1", "100"), or null for none; their ids are 1, 2, ...</summary>
        public static Dictionary<string, object> Owning(int gold, params (string slot, string model)[] monsters)
        {
            var prefs = new Dictionary<string, object>();
            var characters = new Dictionary<string, object>();
            for (int i = 0; i < monsters.Length; i++)
            {
                // Ids follow argument order from 1. For example, Owning(0, ("Team_1", "100"),
                // (null, "102")) saves Team_1 = "1", and monster "2" sits in no slot.
                string id = (i + 1).ToString();
                characters[id] = new { modelId = monsters[i].model, quality = monsters[i].model == "100" || monsters[i].model == "101" ? 0 : 1, MaxBlood = 100, AttackValue = 10, DefenceValue = 5, speed = 60 };
                if (monsters[i].slot != null)
                {
                    prefs[monsters[i].slot] = id;
                }
            }
            // "characters" and "profile" are stored as JSON text inside string values, which is
            // why Json parses a pref a second time.
            prefs["characters"] = JsonSerializer.Serialize(new { lastId = monsters.Length, characters });
            // The profile team is always four "-1" entries, even when slots name monsters; a test
            // needing a team replaces "profile".
            prefs["profile"] = JsonSerializer.Serialize(new { Gold = gold, CurrentPlayerTeam = new[] { "-1", "-1", "-1", "-1" }, AccumulatedDay = 0, MissionDay = 0 });
            return prefs;
        }

        /// <summary>One start: the commands, one a line; what the program printed.</summary>
        public string Run(string commands, string screenSize = null, string language = "en_US.UTF-8", int seed = 0)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = AppContext.BaseDirectory
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
            if (screenSize != null)
            {
                start.ArgumentList.Add("--screen");
                start.ArgumentList.Add(screenSize);
            }
            // Under POSIX locale rules LC_ALL and LC_MESSAGES take precedence over LANG, so
            // removing inherited ones leaves the language argument in force.
            start.Environment["PLAYERPREFS_FILE"] = PrefsFile;
            start.Environment["LANG"] = language;
            start.Environment["UNITY_RANDOM_SEED"] = seed.ToString();
            start.Environment.Remove("LC_ALL");
            start.Environment.Remove("LC_MESSAGES");
            using (Process game = Process.Start(start))
            {
                // "; " becomes a newline, so "tap X; screen" sends two commands; closing the input
                // then ends the command stream.
                game.StandardInput.Write(commands.Replace("; ", "\n") + "\n");
                game.StandardInput.Close();
                string errors = game.StandardError.ReadToEndAsync().Result;
                string output = game.StandardOutput.ReadToEnd();
                game.WaitForExit();
                ExitCode = game.ExitCode;
                // Error output fails the test only when it contains "exception:".
                Assert.DoesNotContain("exception:", errors);
                return output;
            }
        }

        /// <summary>
        /// Int and String throw for an absent key, and all accessors throw while the file does not
        /// exist, as after NewPlayer before a run saves.
        /// </summary>
        public bool Has(string key) => Prefs().ContainsKey(key);

        public int Int(string key) => Prefs()[key].GetInt32();

        public string String(string key) => Prefs()[key].GetString();

        public JsonElement Json(string key) => JsonDocument.Parse(String(key)).RootElement;

        public int Gold => Json("profile").GetProperty("Gold").GetInt32();

        public string[] Team => Json("profile").GetProperty("CurrentPlayerTeam").EnumerateArray().Select(e => e.GetString()).ToArray();

        /// <summary>The models of the owned monsters, by id.</summary>
        public Dictionary<string, string> Owned =>
            Json("characters").GetProperty("characters").EnumerateObject().ToDictionary(p => p.Name, p => p.Value.GetProperty("modelId").GetString());

        private Dictionary<string, JsonElement> Prefs() =>
            JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(PrefsFile));

        /// <summary>
        /// File.Delete does not throw for a missing file, so Dispose is fine after NewPlayer.
        /// </summary>
        public void Dispose() => File.Delete(PrefsFile);
    }

    public static class ScreenText
    {
        /// <summary>What each "screen" command printed, in order.</summary>
        public static string[] Screens(this string output)
        {
            var screens = new List<string>();
            // Each line starting with "scene " opens a new screen that includes that line, and
            // lines before the first one are dropped. For example, "log: a\nscene H\nX\nscene
            // H\nY" gives "scene H\nX\n" and "scene H\nY\n".
            foreach (string line in output.Split('\n'))
            {
                if (line.StartsWith("scene ", StringComparison.Ordinal))
                {
                    screens.Add(string.Empty);
                }
                if (screens.Count > 0)
                {
                    screens[screens.Count - 1] += line + "\n";
                }
            }
            return screens.ToArray();
        }

        /// <summary>The last screen's line for the object at path, or null when it is not shown.</summary>
        public static string Line(this string output, string path) =>
            (output.Screens().LastOrDefault() ?? string.Empty).Split('\n').FirstOrDefault(l => l.StartsWith(path + " ", StringComparison.Ordinal));
    }
}
