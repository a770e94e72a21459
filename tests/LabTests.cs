/*
 * xUnit tests drive the lab screen through GameRun scripts and check both the printed screen dumps
 * and the saved preferences. Each test seeds saved data with Owning, which takes the gold first
 * and then (slot, model) pairs. It then runs a script that starts with Enter and continues with
 * tap, drag, press, release, wait and screen commands. Tests that call Run twice on one GameRun
 * reuse its saved state, so the second script sees what the first one stored.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Xunit;
using static Tests.GameRun;

namespace Tests
{
    /// <summary>The lab (CompoundView) as the home scene opens it, jobs 9-18.</summary>
    public class LabTests
    {
        /// <summary>
        /// Each script opens the lab from the home menu. Every command fragment ends in "; " so
        /// that fragments can be joined straight onto the next command.
        /// </summary>
        private const string Enter = "tap " + Menu + "lib; ";
        /// <summary>
        /// Shop1 and Shop2 are the two shop offers. Across these tests Shop1 holds model 100 and
        /// Shop2 holds model 101.
        /// </summary>
        private const string Shop1 = Lab + "ShopPanel/Shop1/MonsterItem";
        private const string Shop2 = Lab + "ShopPanel/Shop2/MonsterItem";
        private const string Remix = "tap " + Lab + "CompoundPanel/Remix; ";
        private const string Dialog = "Canvas/UiCommonView/Panel/";

        /// <summary>
        /// Drag targets are the slot's Light/Point child, not the slot itself. A dragged monster is
        /// dropped there.
        /// </summary>
        private static string Point(string slot) => Lab + slot + "/Light/Point";

        /// <summary>
        /// The monster shown in a slot lives under its drop point, so an empty slot has no such
        /// line in the dump.
        /// </summary>
        private static string Item(string slot) => Point(slot) + "/MonsterItem";

        /// <summary>
        /// For example, Slots("Team_", 4, "100") yields Team_1 through Team_4, each holding model
        /// 100, which fills the whole team.
        /// </summary>
        private static (string, string)[] Slots(string prefix, int count, string model) =>
            Enumerable.Range(1, count).Select(i => (prefix + i, model)).ToArray();

        [Fact]
        public void EnteringRestoresTheTabTeamSlotsHiddenShopAndRecipePreview()
        {
            // Ids follow the order of the pairs, so ids 1 to 4 are models 101, 100, 101 and 103.
            // The null slot leaves id 4 owned but unplaced, and the profile below puts it into the
            // team.
            var prefs = Owning(100, ("Bag_7", "101"), ("Compound_1", "100"), ("Compound_2", "101"), (null, "103"));
            // A bagIndex of 1 selects the second tab. On that tab Bag1 shows what is saved under
            // Bag_7.
            prefs["bagIndex"] = 1;
            // The profile's team lists id 4 in its first place. Entering the lab is expected to
            // copy this into Team_1.
            prefs["profile"] = JsonSerializer.Serialize(new { Gold = 100, CurrentPlayerTeam = new[] { "4", "-1", "-1", "-1" }, AccumulatedDay = 0, MissionDay = 0 });
            using (var game = new GameRun(prefs))
            {
                // Pressing BornArea1 reveals Shop1, which is hidden on entry. Shop2 is expected to
                // stay hidden after that press.
                string output = game.Run(Enter + "screen; press " + Lab + "ShopPanel/BornArea1; screen; release");
                string entered = output.Screens()[0];
                Assert.Contains("music Music_CompoundView", entered);
                Assert.Equal("4", game.String("Team_1"));
                Assert.Contains("image Texture/HeadIcon/103", entered.Line(Item("TeamPanel/Team1")));
                Assert.Contains("image Texture/HeadIcon/101", entered.Line(Item("BagPanel/Bag1")));
                Assert.Contains("image Texture/UI/tabspec_selected", entered.Line(Lab + "BagPanel/Bag2Tabspec"));
                Assert.EndsWith("clear at 100,600", entered.Line(Shop1));
                // The compound pair 100 + 101 matches the recipe listed in the craft book as 102,
                // 100% and $20. The preview, price and tip all show that recipe.
                Assert.Contains("image Texture/HeadIcon/102", entered.Line(Lab + "CompoundPanel/Preview"));
                Assert.Contains("text \"$20\"", entered.Line(Lab + "CompoundPanel/Price"));
                Assert.Contains("text \"Success rate 100%\"", entered.Line(Lab + "CompoundPanel/Tip"));
                // The x mark only appears when the pair has no recipe. Here a recipe exists, so
                // there is none.
                Assert.Null(entered.Line(Lab + "CompoundPanel/x"));
                Assert.DoesNotContain("clear", output.Line(Shop1));
                Assert.EndsWith("clear at 270,600", output.Line(Shop2));
            }
        }

        [Fact]
        public void BagTabsShowTheirSlotsAndAreSaved()
        {
            using (var game = new GameRun(Owning(100, ("Bag_1", "100"), ("Bag_7", "101"))))
            {
                // Tapping the second tab both redraws Bag1 with Bag_7's monster (model 101) and
                // saves bagIndex 1.
                string output = game.Run(Enter + "tap " + Lab + "BagPanel/Bag2Tabspec; screen");
                Assert.Contains("HeadIcon/101", output.Line(Item("BagPanel/Bag1")));
                Assert.Equal(1, game.Int("bagIndex"));

                output = game.Run(Enter + "tap " + Lab + "BagPanel/Bag1Tabspec; screen");
                Assert.Contains("HeadIcon/100", output.Line(Item("BagPanel/Bag1")));
                Assert.Contains("tabspec_selected", output.Line(Lab + "BagPanel/Bag1Tabspec"));
                Assert.Equal(0, game.Int("bagIndex"));
            }
        }

        [Fact]
        public void BuyingTakesTenGoldAndRestocksTheShop()
        {
            using (var game = new GameRun())
            {
                // Buying costs 10: gold goes from 100 to 90. The purchase gets a fresh id, which
                // is stored under Bag_1 and maps to model 100.
                string output = game.Run(Enter + "drag " + Shop1 + " " + Point("BagPanel/Bag1") + "; wait 1; screen");
                string id = game.String("Bag_1");
                Assert.Equal("100", game.Owned[id]);
                Assert.Equal(90, game.Gold);
                Assert.Contains("text \"90\"", output.Line(Lab + "GoldPanel/Gold"));
                // After the buy an item sits in ItemCache at 770,600, and Shop1 shows model 100
                // again.
                Assert.Contains("at 770,600", output.Line(Lab + "ItemCache/MonsterItem"));
                Assert.Contains("HeadIcon/100", output.Line(Shop1));

                // This second purchase runs with the extra 1024x768 argument. It still lands the
                // new monster in Bag_2.
                game.Run(Enter + "drag " + Shop1 + " " + Point("BagPanel/Bag2") + "; wait 1", "1024x768");
                Assert.Equal("100", game.Owned[game.String("Bag_2")]);
            }
        }

        [Fact]
        public void BuyingWithoutGoldAsksToBuyCoins()
        {
            using (var game = new GameRun(Owning(5)))
            {
                // With 5 gold the offer costs more than the player has, so the drop opens the
                // dialog instead of buying. Confirm then opens the coin shop.
                string output = game.Run(Enter + "drag " + Shop2 + " " + Point("TeamPanel/Team1") + "; screen; tap " + Dialog + "Confirm; screen");
                string asked = output.Screens()[0];
                Assert.Contains(Dialog + "Message text \"Not enough gold. Buy some?\"", asked);
                Assert.NotNull(asked.Line(Shop2));
                Assert.NotNull(output.Line("Canvas/BuyCoinView/Panel/Title"));
                // The refused purchase leaves Team_1 unset and the gold at 5. The dragged offer
                // also stays in the shop.
                Assert.False(game.Has("Team_1"));
                Assert.Equal(5, game.Gold);

                // Cancel closes the dialog without opening the coin shop.
                output = game.Run(Enter + "drag " + Shop2 + " " + Point("TeamPanel/Team1") + "; tap " + Dialog + "Cancel; screen");
                Assert.Null(output.Line(Dialog + "Message"));
                Assert.Null(output.Line("Canvas/BuyCoinView/Panel/Title"));
            }
        }

        [Fact]
        public void OwnedMonstersMoveAndSwap()
        {
            using (var game = new GameRun(Owning(100, ("Bag_1", "100"), ("Team_1", "101"))))
            {
                // Bag_1 holds id 1 (model 100) and Team_1 holds id 2. The first drag swaps them,
                // so Team_1 becomes 1 and Bag_1 becomes 2. The second drag then moves id 2 into
                // the empty Team2, leaving Bag_1 unset.
                string output = game.Run(Enter + "drag " + Item("BagPanel/Bag1") + " " + Point("TeamPanel/Team1")
                    + "; drag " + Item("BagPanel/Bag1") + " " + Point("TeamPanel/Team2") + "; screen");
                Assert.Equal("1", game.String("Team_1"));
                Assert.Equal("2", game.String("Team_2"));
                Assert.False(game.Has("Bag_1"));
                // game.Team reads the saved team list, with -1 marking an empty place.
                Assert.Equal(new[] { "1", "2", "-1", "-1" }, game.Team);
                Assert.Contains("HeadIcon/100", output.Line(Item("TeamPanel/Team1")));
            }
        }

        [Fact]
        public void SellingPaysTenGoldAndTheMonsterIsGone()
        {
            using (var game = new GameRun(Owning(50, ("Bag_1", "100"))))
            {
                // Selling pays 10, so gold goes from 50 to 60. The monster is removed from Owned
                // and its slot is cleared.
                string output = game.Run(Enter + "drag " + Item("BagPanel/Bag1") + " " + Lab + "Sale; wait 1; screen");
                Assert.Equal(60, game.Gold);
                Assert.Empty(game.Owned);
                Assert.False(game.Has("Bag_1"));
                Assert.Null(output.Line(Item("BagPanel/Bag1")));
            }
        }

        [Fact]
        public void SureMergeTakesThePriceAndTheResultFliesToTheFirstFreeTeamSlotElseTheBag()
        {
            using (var game = new GameRun(Owning(100, ("Compound_1", "100"), ("Compound_2", "101"), ("Team_1", "100"))))
            {
                // The screen taken 0.3 seconds in catches the success animation. The one taken
                // after 3 more seconds sees the machine idle again with the result placed.
                string output = game.Run(Enter + Remix + "wait 0.3; screen; wait 3; screen");
                string during = output.Screens()[0];
                Assert.Contains("spine Successful", during.Line(Lab + "CompoundPanel/CompoundMachine"));
                Assert.Contains("sound UI_ComposeSuccess", during);
                // The 100 + 101 recipe costs 20, so gold goes from 100 to 80. Both inputs (ids 1
                // and 2) are consumed.
                Assert.Equal(80, game.Gold);
                Assert.False(game.Has("Compound_1") || game.Has("Compound_2"));
                Assert.False(game.Owned.ContainsKey("1") || game.Owned.ContainsKey("2"));
                // Team_1 is occupied, so the result (model 102) goes to Team_2, the first free
                // team slot.
                Assert.Equal("102", game.Owned[game.String("Team_2")]);
                Assert.Contains("HeadIcon/102", output.Line(Item("TeamPanel/Team2")));
                Assert.Contains("spine IDLE", output.Line(Lab + "CompoundPanel/CompoundMachine"));
            }
            // All four team slots are taken, so the merge result is expected in Bag_1.
            var full = Owning(100, new[] { ("Compound_1", "100"), ("Compound_2", "101") }.Concat(Slots("Team_", 4, "100")).ToArray());
            using (var game = new GameRun(full))
            {
                string output = game.Run(Enter + Remix + "wait 3; screen");
                Assert.Equal("102", game.Owned[game.String("Bag_1")]);
                Assert.Contains("HeadIcon/102", output.Line(Item("BagPanel/Bag1")));
            }
        }

        [Fact]
        public void UncertainMergeAsksAndTheRateDecides()
        {
            // The pair 100 + 100 gives model 103 at a 50% rate for $30. Because the rate is below
            // 100%, Remix asks for confirmation first.
            var pair = Owning(100, ("Compound_1", "100"), ("Compound_2", "100"));
            using (var game = new GameRun(pair))
            {
                // Cancelling the question closes it and keeps both inputs in the compound slots.
                string output = game.Run(Enter + Remix + "screen; tap Canvas/CompoundProbabilityView/Panel/Cancel; screen");
                string asked = output.Screens()[0];
                Assert.Contains("text \"Success rate 50%\"", asked.Line("Canvas/CompoundProbabilityView/Panel/Rate"));
                Assert.Contains("HeadIcon/103", asked.Line("Canvas/CompoundProbabilityView/Panel/Result"));
                Assert.Null(output.Line("Canvas/CompoundProbabilityView/Panel/Rate"));
                Assert.True(game.Has("Compound_1") && game.Has("Compound_2"));

                // Seed 1 makes this merge succeed. Gold drops from 100 to 70, and the result goes
                // to Team_1 because the team was empty.
                output = game.Run(Enter + Remix + "tap Canvas/CompoundProbabilityView/Panel/Confirm; wait 1.2; screen; wait 2; screen", seed: 1);
                // The gold change tip is expected never to show a change of 0 during this merge.
                Assert.DoesNotContain(Lab + "GoldPanel/Tip/Change text \"0\"", output);
                Assert.Equal(70, game.Gold);
                Assert.Equal("103", game.Owned[game.String("Team_1")]);
                Assert.Contains("text \"70\"", output.Line(Lab + "GoldPanel/Gold"));
            }
            using (var game = new GameRun(pair))
            {
                // Seed 2 makes the merge fail. The price of 30 is still taken and both inputs are
                // lost. No result is placed anywhere.
                string output = game.Run(Enter + Remix + "tap Canvas/CompoundProbabilityView/Panel/Confirm; wait 3; screen", seed: 2);
                Assert.Contains("sound UI_ComposeFail", output);
                Assert.Equal(70, game.Gold);
                Assert.Empty(game.Owned);
                Assert.False(game.Has("Compound_1") || game.Has("Compound_2") || game.Has("Team_1"));
                Assert.Null(output.Line(Item("CompoundPanel/Compound1")));
            }
        }

        [Fact]
        public void MergeIsRefusedWithoutRecipeGoldOrRoom()
        {
            // The pair 101 + 101 has no recipe. The x mark shows, the machine stays idle, and both
            // monsters are kept.
            using (var game = new GameRun(Owning(100, ("Compound_1", "101"), ("Compound_2", "101"))))
            {
                string output = game.Run(Enter + Remix + "wait 2; screen");
                Assert.NotNull(output.Line(Lab + "CompoundPanel/x"));
                Assert.Contains("spine IDLE", output.Line(Lab + "CompoundPanel/CompoundMachine"));
                Assert.Equal(2, game.Owned.Count);
            }
            // With 10 gold the 20 price cannot be paid, so the coin question appears and the
            // inputs stay in place.
            using (var game = new GameRun(Owning(10, ("Compound_1", "100"), ("Compound_2", "101"))))
            {
                string output = game.Run(Enter + Remix + "screen");
                Assert.Contains(Dialog + "Message text \"Not enough gold. Buy some?\"", output);
                Assert.True(game.Has("Compound_1"));
            }
            // Two inputs, four team monsters and twelve bag monsters make 18 owned. With every
            // slot full the merge result has nowhere to go, so nothing is charged and nothing is
            // consumed.
            var noRoom = new[] { ("Compound_1", "100"), ("Compound_2", "101") }
                .Concat(Slots("Team_", 4, "100")).Concat(Slots("Bag_", 12, "101")).ToArray();
            using (var game = new GameRun(Owning(100, noRoom)))
            {
                string output = game.Run(Enter + Remix + "wait 2; screen");
                Assert.Contains("spine IDLE", output.Line(Lab + "CompoundPanel/CompoundMachine"));
                Assert.Equal(100, game.Gold);
                Assert.Equal(18, game.Owned.Count);
            }
        }

        [Fact]
        public void PressingAMonsterShowsItsDetails()
        {
            using (var game = new GameRun(Owning(100, ("Bag_1", "103"))))
            {
                // Pressing shows the details of what was pressed, whether it is an owned monster
                // or a shop offer. The final screen is expected to show model 100 with attack 10
                // and speed 60.
                string output = game.Run(Enter + "press " + Item("BagPanel/Bag1") + "; screen; release; press " + Shop1 + "; screen; release");
                string owned = output.Screens()[0];
                Assert.Contains("text \"103\"", owned.Line(Lab + "DetailPanel/Model"));
                Assert.Contains("image Texture/HeadIcon/103", owned.Line(Lab + "DetailPanel/Icon"));
                Assert.Contains("text \"100\"", output.Line(Lab + "DetailPanel/Model"));
                Assert.Contains("text \"10\"", output.Line(Lab + "DetailPanel/Attack"));
                Assert.Contains("text \"60\"", output.Line(Lab + "DetailPanel/Speed"));
            }
        }

        [Fact]
        public void CraftBookListsTheRecipesAndCoinButtonOpensTheShop()
        {
            using (var game = new GameRun())
            {
                string output = game.Run(Enter + "tap " + Lab + "CraftBook; screen; tap Canvas/CraftBookView/Panel/Close; screen");
                string book = output.Screens()[0];
                // Each recipe line reads: input + input = result, then the rate, then the price.
                Assert.Contains("Canvas/CraftBookView/Panel/List/Recipe3 text \"100 + 101 = 102  100%  $20\"", book);
                Assert.Contains("Canvas/CraftBookView/Panel/List/Recipe4 text \"100 + 100 = 103  50%  $30\"", book);
                Assert.Null(output.Line("Canvas/CraftBookView/Panel/List/Recipe3"));
                // Closing the book returns to the lab, so Remix is visible again.
                Assert.NotNull(output.Line(Lab + "CompoundPanel/Remix"));

                output = game.Run(Enter + "tap " + Lab + "GoldPanel/Buy; screen");
                Assert.NotNull(output.Line("Canvas/BuyCoinView/Panel/Title"));
            }
        }

        [Fact]
        public void LeavingSavesTheTeamOrWarnsWhenItIsEmpty()
        {
            // A team with only Team_2 filled is enough to leave. The saved team then keeps id 1 in
            // its second place.
            using (var game = new GameRun(Owning(100, ("Team_2", "100"))))
            {
                string output = game.Run(Enter + "tap " + Lab + "Returnmain; screen");
                Assert.NotNull(output.Line(Menu + "arena"));
                Assert.Null(output.Line(Lab + "CompoundPanel/Remix"));
                Assert.Contains("music Music_HomeScene", output);
                Assert.Equal(new[] { "-1", "1", "-1", "-1" }, game.Team);
            }
            using (var game = new GameRun(Owning(100)))
            {
                // With an empty team, leaving is refused with a one-button warning. Confirm closes
                // the warning and the player stays in the lab.
                string output = game.Run(Enter + "tap " + Lab + "Returnmain; screen; tap " + Dialog + "Confirm; screen");
                string warned = output.Screens()[0];
                Assert.Contains(Dialog + "Message text \"Put at least one monster in your team.\"", warned);
                Assert.Null(warned.Line(Dialog + "Cancel"));
                Assert.Null(output.Line(Dialog + "Message"));
                Assert.NotNull(output.Line(Lab + "CompoundPanel/Remix"));
            }
        }

        [Fact]
        public void BoughtMonstersGoldAndTeamSurviveANewStartAndSoldOnesDoNot()
        {
            using (var game = new GameRun())
            {
                // Gold goes 100, then 90 after the first buy, back to 100 after the sale, and 90
                // after buying Shop2 into Team1. The sale removes the first purchase (id 1), so
                // only id 2 remains.
                game.Run(Enter + "drag " + Shop1 + " " + Point("BagPanel/Bag1") + "; drag " + Lab + "ItemCache/MonsterItem " + Lab + "Sale; drag "
                    + Shop2 + " " + Point("TeamPanel/Team1") + "; tap " + Lab + "Returnmain");
                // Entering again in the same session reads the saved state back. Team1 shows the
                // kept monster, and Bag1 is empty.
                string output = game.Run(Enter + "wait 1; screen");
                Assert.Contains("HeadIcon/101", output.Line(Item("TeamPanel/Team1")));
                Assert.Null(output.Line(Item("BagPanel/Bag1")));
                Assert.Contains("text \"90\"", output.Line(Lab + "GoldPanel/Gold"));
                Assert.Equal(new[] { "2" }, game.Owned.Keys.ToArray());
            }
        }
    }
}
