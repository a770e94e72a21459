/*
 * Checks the home scene's main menu end to end. Each test starts the example game through GameRun,
 * taps object paths or presses keys, and asserts on the printed screens, log lines, exit code and
 * saved PlayerPrefs. Several tests make two Runs on one GameRun, so the second Run starts from
 * whatever the first saved.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Xunit;
using static Tests.GameRun;

namespace Tests
{
    /// <summary>The main menu of the home scene, jobs 1-8.</summary>
    public class HomeMenuTests
    {
        /// <summary>
        /// Owning leaves the profile team empty, so this rewrites the profile with monster "1" in
        /// the first place; the day arguments fill AccumulatedDay and MissionDay.
        /// </summary>
        private static Dictionary<string, object> WithTeam(int day = 0, int missionDay = 0)
        {
            var prefs = Owning(100, ("Team_1", "100"));
            prefs["profile"] = JsonSerializer.Serialize(new { Gold = 100, CurrentPlayerTeam = new[] { "1", "-1", "-1", "-1" }, AccumulatedDay = day, MissionDay = missionDay });
            return prefs;
        }

        [Fact]
        public void BootShowsTheMenuWithDayWaveMusicAndArtOfTheLanguage()
        {
            using (var game = new GameRun(WithTeam(day: 4, missionDay: 2)))
            {
                string output = game.Run("screen");
                Assert.Contains("music Music_HomeScene", output);
                // The expected texts are one more than the stored counts: AccumulatedDay 4 gives
                // "5", and MissionDay 2 gives "3/5".
                Assert.Contains("text \"5\"", output.Line(Menu + "Image_survive/days"));
                Assert.Contains("text \"3/5\"", output.Line(Menu + "arena/Text"));
                Assert.Contains("image language/en/Arena 220x90", output.Line(Menu + "arena/Image"));
                Assert.Contains("image language/en/lab", output.Line(Menu + "lib/Image"));
                // No guide mask is expected, because GameRun sets "guide" to 1 unless told
                // otherwise.
                Assert.Null(output.Line("GuideCanvas/Mask"));

                // Only LANG changes here, and the Chinese art is expected at a different size,
                // 200x96 rather than 220x90.
                output = game.Run("screen", language: "zh_CN.UTF-8");
                Assert.Contains("image language/cn/Arena 200x96", output.Line(Menu + "arena/Image"));
                Assert.Contains("image language/cn/setting", output.Line(Menu + "setup/Image"));
            }
        }

        [Fact]
        public void NarrowScreenLaysTheButtonsOutAgain()
        {
            using (var game = new GameRun())
            {
                // A 1024x768 screen is expected to move the button and scale it to 0.8, while the
                // default screen shows it at 80,60 with no scale.
                Assert.EndsWith("at 301,465 scale 0.8", game.Run("screen", "1024x768").Line(Menu + "setup"));
                Assert.EndsWith("at 80,60", game.Run("screen").Line(Menu + "setup"));
            }
        }

        [Fact]
        public void LabButtonOpensTheLab()
        {
            using (var game = new GameRun())
            {
                string output = game.Run("tap " + Menu + "lib; screen");
                Assert.NotNull(output.Line(Lab + "CompoundPanel/Remix"));
                Assert.Null(output.Line(Menu + "arena"));
                Assert.Contains("music Music_CompoundView", output);
            }
        }

        [Fact]
        public void ArenaWithAnEmptyTeamShowsAToastElseTheMainMissionLoads()
        {
            using (var game = new GameRun())
            {
                // Screens()[0] is the screen right after the tap and holds the toast. Line reads
                // only the last screen, taken after "wait 2", where the toast is expected to be
                // gone.
                string output = game.Run("tap " + Menu + "arena; screen; wait 2; screen");
                string toast = output.Screens()[0];
                Assert.Contains("Canvas/ToastView/Panel/Message text \"Put at least one monster in your team.\"", toast);
                Assert.Null(output.Line("Canvas/ToastView/Panel/Message"));
                Assert.Contains("scene HomeScene", output);
                // The toast run is expected to save "guidestep" 3 even though the player stays in
                // HomeScene.
                Assert.Equal(3, game.Int("guidestep"));
            }
            // With monster "1" in the profile team, arena loads FightScene and saves
            // "MainMission", while mission saves "Hunt".
            using (var game = new GameRun(WithTeam()))
            {
                Assert.Contains("scene FightScene", game.Run("tap " + Menu + "arena; screen"));
                Assert.Equal("MainMission", game.String("gameMode"));
            }
        }

        [Fact]
        public void MissionWithATeamLoadsTheHunt()
        {
            using (var game = new GameRun(WithTeam()))
            {
                Assert.Contains("scene FightScene", game.Run("tap " + Menu + "mission; screen"));
                Assert.Equal("Hunt", game.String("gameMode"));
            }
        }

        [Fact]
        public void CoinButtonOpensTheCoinShopAndSetupTheSettingsUntilClosed()
        {
            using (var game = new GameRun())
            {
                string output = game.Run("tap " + Menu + "Image_gold/Button; screen; tap Canvas/BuyCoinView/Panel/Close; screen");
                Assert.Contains("Canvas/BuyCoinView/Panel/Title text \"Coin shop\"", output);
                Assert.Null(output.Line("Canvas/BuyCoinView/Panel/Title"));

                output = game.Run("tap " + Menu + "setup; screen; tap Canvas/SettingView/Panel/Close; screen");
                Assert.Contains("Canvas/SettingView/Panel/Title text \"Settings\"", output);
                Assert.Null(output.Line("Canvas/SettingView/Panel/Title"));
                // After closing the settings, the menu underneath must still be on screen.
                Assert.NotNull(output.Line(Menu + "arena"));
            }
        }

        [Fact]
        public void LeaderboardButtonCallsTheLeaderboardService()
        {
            using (var game = new GameRun())
            {
                // No screen command is sent, so the log line is matched anywhere in the raw
                // output.
                Assert.Contains("log: leaderboard: shown", game.Run("tap " + Menu + "googleplay"));
            }
        }

        [Fact]
        public void BackKeyAsksToQuitAfterTheTutorialAndAlwaysRequestsAnAd()
        {
            const string Dialog = "Canvas/UiCommonView/Panel/";
            using (var game = new GameRun())
            {
                string output = game.Run("key escape; screen; tap " + Dialog + "Cancel; screen");
                string asked = output.Screens()[0];
                Assert.Contains(Dialog + "Message text \"Quit the game?\"", asked);
                Assert.Contains(Dialog + "Cancel button", asked);
                Assert.Null(output.Line(Dialog + "Message"));
                // Opening and cancelling the dialog must request exactly one interstitial, not one
                // per step.
                Assert.Single(output.Split('\n'), l => l.StartsWith("log: ads: interstitial requested for GameEnd"));

                output = game.Run("key escape; tap " + Dialog + "Confirm; screen");
                // A "screen" command is sent, yet no scene line may appear: confirming must end
                // the program with a nonzero code before that command prints.
                Assert.DoesNotContain("scene ", output);
                Assert.NotEqual(0, game.ExitCode);
            }
            using (var game = new GameRun(new Dictionary<string, object> { ["guide"] = 0 }))
            {
                // With the tutorial unfinished, each escape is expected to request an ad while no
                // quit dialog appears.
                string output = game.Run("key escape; key escape; screen");
                Assert.Null(output.Line(Dialog + "Message"));
                Assert.Equal(2, output.Split('\n').Count(l => l.StartsWith("log: ads: interstitial requested")));
            }
        }
    }
}
