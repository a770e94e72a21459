/*
 * Drives the new-player tutorial through GameRun scripts. Each game.Run takes taps, drags, waits
 * and screen dumps separated by semicolons. The tests then read the dumped lines, the saved guide,
 * guidestep and guideskip values, and the owned units. A button the tutorial has raised shows
 * "layer popup_ui" in its screen line, and guide overlays appear under GuideCanvas.
 */
using Xunit;
using static Tests.GameRun;

namespace Tests
{
    /// <summary>The tutorial of a new player across the menu and the lab, job 19.</summary>
    public class TutorialTests
    {
        private const string Team1 = Lab + "TeamPanel/Team1/Light/Point";
        private const string Shop1 = Lab + "ShopPanel/Shop1/MonsterItem";

        [Fact]
        public void NewPlayerIsTakenThroughLabTeamArenaMergeAndCraftBook()
        {
            // Opening and closing the coin shop must not change which button the tutorial has
            // raised.
            const string CoinShop = "tap " + Menu + "Image_gold/Button; tap Canvas/BuyCoinView/Panel/Close; ";
            using (var game = NewPlayer())
            {
                Assert.NotNull(game.Run(CoinShop + "screen").Line(Menu + "lib"));
                // Three screens are dumped. First the menu with lib raised, then the lab with its
                // shop raised after tapping lib. Last the menu again with arena raised, after a
                // shop unit is dragged to team slot 1 and the lab is left, which leaves guidestep
                // at 2.
                string[] screens = game.Run("screen; tap " + Menu + "lib; screen; drag " + Shop1 + " " + Team1 + "; tap " + Lab + "Returnmain; screen").Screens();
                Assert.Contains("layer popup_ui", screens[0].Line(Menu + "lib"));
                Assert.NotNull(screens[0].Line("GuideCanvas/homeScene_lib"));
                Assert.Contains("layer popup_ui", screens[1].Line(Lab + "ShopPanel"));
                Assert.Null(screens[1].Line("GuideCanvas/homeScene_lib"));
                Assert.Contains("layer popup_ui", screens[2].Line(Menu + "arena"));
                Assert.NotNull(screens[2].Line("GuideCanvas/homeScene_arena"));
                Assert.Equal(2, game.Int("guidestep"));
                Assert.Contains("layer popup_ui", game.Run(CoinShop + "screen").Line(Menu + "arena"));

                // Entering the arena loads FightScene and moves guidestep to 3, while the guide
                // flag stays unset.
                Assert.Contains("scene FightScene", game.Run("tap " + Menu + "arena; screen"));
                Assert.Equal(3, game.Int("guidestep"));
                Assert.False(game.Has("guide"));

                // Merging two shop units in the compound slots and waiting 3 s gives step 4 and
                // stores "102" as the unit saved under Team_2.
                string output = game.Run("tap " + Menu + "lib; screen; drag " + Shop1 + " " + Lab + "CompoundPanel/Compound1/Light/Point; drag "
                    + Lab + "ShopPanel/Shop2/MonsterItem " + Lab + "CompoundPanel/Compound2/Light/Point; tap " + Lab + "CompoundPanel/Remix; wait 3");
                Assert.Contains("layer popup_ui", output.Line(Lab + "CompoundPanel"));
                Assert.Equal(4, game.Int("guidestep"));
                Assert.Equal("102", game.Owned[game.String("Team_2")]);

                // Closing the craft book ends the tutorial: guide is 1, guidestep is 100, no
                // overlay is left and the craft book is back on the UI layer.
                output = game.Run("tap " + Lab + "CraftBook; tap Canvas/CraftBookView/Panel/Close; screen");
                Assert.Equal(1, game.Int("guide"));
                Assert.Equal(100, game.Int("guidestep"));
                Assert.DoesNotContain("GuideCanvas/", output);
                Assert.Contains("layer UI", output.Line(Lab + "CraftBook"));
            }
        }

        [Fact]
        public void SkipEndsTheTutorialAndLowersTheRaisedButtons()
        {
            // Skip is checked twice, once on the menu and once after entering the lab. Each time,
            // the raised buttons return to their normal layer.
            using (var game = NewPlayer())
            {
                string output = game.Run("tap GuideCanvas/skipGuide; screen");
                Assert.Equal(1, game.Int("guide"));
                Assert.Equal(1, game.Int("guideskip"));
                Assert.DoesNotContain("GuideCanvas/", output);
                Assert.DoesNotContain("layer", output.Line(Menu + "lib"));
            }
            using (var game = NewPlayer())
            {
                string output = game.Run("tap " + Menu + "lib; tap GuideCanvas/skipGuide; screen");
                Assert.Equal(1, game.Int("guide"));
                Assert.DoesNotContain("GuideCanvas/", output);
                Assert.DoesNotContain("layer", output.Line(Lab + "ShopPanel"));
                Assert.DoesNotContain("layer", output.Line(Lab + "TeamPanel"));
            }
        }
    }
}
