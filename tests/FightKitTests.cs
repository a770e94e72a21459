/*
 * Exercises the fight kit end to end. Each test builds a fresh stage, spawns units through
 * FightKitExample.Spawn, advances simulated time with Player.Wait and Player.Frame, then checks
 * positions, states, movements and animation clips. The constructor points PLAYERPREFS_FILE at a
 * throwaway temp file when that variable is unset, resets the player and builds the stage. xUnit
 * creates a new instance for every test, so each test starts from the same scene. Dispose fails
 * the test if any error was logged during it, then deletes the temp prefs file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityPlayer;
using Xunit;
using ZendaRa.StrategyGameKit;

namespace Tests
{
    /// <summary>The fight kit, jobs 20-22, through units made from the unit prefab.</summary>
    public class FightKitTests : IDisposable
    {
        /// <summary>
        /// Units spawned without a height stand on this line, and once landed the tests compare y
        /// against it exactly.
        /// </summary>
        private const float Ground = FightKitExample.GroundTop;
        /// <summary>
        /// Static so that a later instance, which finds the variable already set, still knows which
        /// file to delete. Only the instance that set the variable assigns it.
        /// </summary>
        private static string prefsFile;

        public FightKitTests()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")))
            {
                prefsFile = Path.Combine(Path.GetTempPath(), "fight-kit-tests-" + Guid.NewGuid().ToString("N") + ".json");
                Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
            }
            Player.Reset();
            FightKitExample.BuildStage();
        }

        public void Dispose()
        {
            Assert.Empty(Player.Errors);
            if (prefsFile != null)
            {
                File.Delete(prefsFile);
            }
        }

        private static Character Unit(CharacterType type, float x, float y = Ground)
        {
            // Player units need an owned character, so one is added from data id "100" and the id
            // it returns is used. Opponents always use id "1".
            string id = type == CharacterType.Player ? StrategyGameData.Instance.characterDataConfig.AddCharacter("100") : "1";
            return FightKitExample.Spawn(type, id, new Vector3(x, y, 0f));
        }

        private static string Clip(Character unit) => unit.GetComponent<SkeletonAnimation>().AnimationName;

        [Fact]
        public void Job20_CharacterFromDataFallsLandsWalksTurnsAndHandsOverByState()
        {
            Character unit = Unit(CharacterType.Opponent, 600f, Ground + 10f);
            Assert.Equal(90f, unit.Blood);
            Assert.Equal(8f, unit.AttackValue);
            Assert.Equal("Opponent1", unit.name);
            Assert.Equal(LayerMask.NameToLayer("Opponent"), unit.transform.Find("HurtBox").gameObject.layer);
            unit.moveDirection.horizontalDirection = Direction.Left;

            // Spawned 10 above the ground: after half a second it is still in the air, between 2
            // and 9 above, and has not moved sideways although it was told to walk left.
            Player.Wait(0.5f);
            Assert.Equal(CharacterState.AIR, unit.State);
            Assert.InRange(unit.transform.position.y, Ground + 2f, Ground + 9f);
            Assert.Equal(600f, unit.transform.position.x);

            Player.Wait(1f);
            Assert.True(unit.Grounded);
            Assert.Equal(Ground, unit.transform.position.y);
            Assert.Equal(AnimationState.WALK, unit.AnimationState);
            Assert.Equal(-1, unit.LastFacedDirection);
            float x = unit.transform.position.x;
            Player.Wait(1f);
            // One second of walking left covers about 50 units.
            Assert.InRange(x - unit.transform.position.x, 49f, 51f);

            unit.State = CharacterState.DAMAGED;
            Player.Frame();
            Assert.IsType<DamageMovement>(unit.CurrentMovement);
            x = unit.transform.position.x;
            // Once damaged, the unit holds still for the first 0.2 s. By 0.4 s it is back on
            // GroundMovement, pushed left of where it stood.
            Player.Wait(0.2f);
            Assert.Equal(x, unit.transform.position.x);
            Player.Wait(0.2f);
            Assert.IsType<GroundMovement>(unit.CurrentMovement);
            Assert.True(unit.transform.position.x < x);

            unit.State = CharacterState.DAMAGED;
            Player.Frame();
            // Disabling the current movement hands control back to GroundMovement on the next
            // frame.
            unit.CurrentMovement.enabled = false;
            Player.Frame();
            Assert.IsType<GroundMovement>(unit.CurrentMovement);
        }

        [Fact]
        public void Job21_BridgePlaysTheClipOfEachStateAndEndsEachAttackAfterItsClip()
        {
            Character attacker = Unit(CharacterType.Player, 500f);
            Character target = Unit(CharacterType.Opponent, 600f);
            var changes = new List<(float time, AnimationState state)>();
            attacker.ChangeAnimationState += (sender, args) => changes.Add((Time.time, args.State));
            attacker.moveDirection.horizontalDirection = Direction.Right;

            Player.Frame();
            Assert.Equal("WALK", Clip(attacker));
            Player.Wait(1f);
            Assert.Equal("ATTACK", Clip(attacker));
            Assert.IsType<Attacks>(attacker.CurrentMovement);
            // Walking right from 500, the attacker stops to attack at about 550, which is 50 short
            // of the target at 600.
            Assert.InRange(attacker.transform.position.x, 549f, 551f);

            Player.Wait(2f);
            int first = changes.FindIndex(c => c.state == AnimationState.ATTACK);
            Assert.Equal(AnimationState.IDLE, changes[first + 1].state);
            // Each attack ends with IDLE about 0.8 s after it starts, and a new ATTACK follows.
            Assert.InRange(changes[first + 1].time - changes[first].time, 0.78f, 0.82f);
            Assert.Equal(AnimationState.ATTACK, changes[first + 2].state);

            // BLASTUP throws the target upward. Within 4.5 s it is back on the ground, in GROUND
            // state and playing IDLE.
            target.State = CharacterState.BLASTUP;
            Player.Frame();
            Assert.Equal("BLASTUP", Clip(target));
            Player.Wait(0.5f);
            Assert.True(target.transform.position.y > Ground + 2f);
            Player.Wait(4f);
            Assert.Equal(CharacterState.GROUND, target.State);
            Assert.Equal(Ground, target.transform.position.y);
            Assert.Equal("IDLE", Clip(target));
        }

        [Fact]
        public void Job22_AnimationStateNamesAreTheClipNames()
        {
            Assert.Equal(new[] { "NONE", "IDLE", "WALK", "ATTACK", "BLASTUP" },
                new[] { AnimationState.NONE, AnimationState.IDLE, AnimationState.WALK, AnimationState.ATTACK, AnimationState.BLASTUP }.Select(s => s.AsString()));
        }

        [Fact]
        public void WalkerPassesItsOwnSideAndStopsAtTheOtherSide()
        {
            Character walker = Unit(CharacterType.Player, 300f);
            walker.Attacks.enabled = false;
            Unit(CharacterType.Player, 400f);
            Character foe = Unit(CharacterType.Opponent, 600f);
            walker.moveDirection.horizontalDirection = Direction.Right;

            Player.Wait(6f);
            // With attacks off, the walker passes its ally at 400 and stops between 559.9 and 560,
            // 40 short of the foe. The foe itself does not move.
            Assert.InRange(walker.transform.position.x, 559.9f, 560f);
            Assert.Equal(Direction.None, walker.moveDirection.horizontalDirection);
            Assert.Equal(AnimationState.IDLE, walker.AnimationState);
            Assert.Equal(600f, foe.transform.position.x);
        }

        [Fact]
        public void KnockbackMovesTheDistanceButNotPastTheScreen()
        {
            Character middle = Unit(CharacterType.Opponent, 600f);
            Character edge = Unit(CharacterType.Opponent, 1270f);
            // Each push is 30 units over 0.5 s. For the middle unit 600 - 30 = 570, while 1270 +
            // 30 = 1300 is held at the screen width of 1280.
            middle.PushCharacter(30f, 0.5f, -1);
            edge.PushCharacter(30f, 0.5f, 1);

            Player.Wait(1f);
            Assert.InRange(middle.transform.position.x, 569f, 570f);
            Assert.Equal(1280f, edge.transform.position.x);
        }

        [Fact]
        public void StandStillFreezesTheUnitUntilReleased()
        {
            Character unit = Unit(CharacterType.Player, 300f, Ground + 10f);
            unit.moveDirection.horizontalDirection = Direction.Right;
            // STANDSTILL keeps the unit frozen in mid-air with no animation. Setting DEFAULT lets
            // it fall to the ground and walk right.
            unit.State = CharacterState.STANDSTILL;

            Player.Wait(1f);
            Assert.Equal(new Vector3(300f, Ground + 10f, 0f), unit.transform.position);
            Assert.Equal(AnimationState.NONE, unit.AnimationState);

            unit.State = CharacterState.DEFAULT;
            Player.Wait(2f);
            Assert.Equal(Ground, unit.transform.position.y);
            Assert.True(unit.transform.position.x > 300f);
        }
    }
}
