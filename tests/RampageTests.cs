/*
 * Drives the plugin through the stub game with xUnit. The static constructor writes a config file
 * with ResetTimer set to 3, then builds the player and plugin once. Every test instance destroys
 * the previous body, builds a new one with one Bisco's Leash and installs a new tracker. It then
 * runs a frame so the plugin finds the body, and only after that captures console output. Kill
 * raises deaths straight through the global event, Frames advances game time and can force
 * countdown ticks, and Count tallies printed lines, the only view the tests have of chat,
 * projectiles, blasts and the screen.
 */
using System;
using System.IO;
using System.Linq;
using R2API;
using RoR2;
using UnityEngine;
using Xunit;

namespace Rampage.Tests
{
    // The host's part is built once, as the game does; each test gets a new body and a new streak.
    public class RampageTests
    {
        private const string Fire = "projectile Prefabs/Projectiles/MageFireboltBasic";
        private const string Lightning = "projectile Prefabs/Projectiles/MageLightningBombProjectile";
        private static readonly CharacterMaster master;
        private static readonly Rampage plugin;
        private readonly StringWriter output = new StringWriter();
        private readonly CharacterBody body;

        static RampageTests()
        {
            Directory.CreateDirectory("BepInEx/config");
            // Written before the plugin is added, because its Awake runs inside AddComponent and
            // binds ResetTimer from this file, giving 3 seconds instead of the default 10.
            File.WriteAllText($"BepInEx/config/{Rampage.ModGuid}.cfg", "[Rampage]\nResetTimer = 3\n");
            master = Example.Program.CreatePlayer();
            plugin = new GameObject("Rampage").AddComponent<Rampage>();
        }

        // Replaces the last test's body with a new one holding one Bisco's Leash.
        public RampageTests()
        {
            if (master.body)
            {
                // All tests share one master, so the last test's body is destroyed first;
                // CreateBody then replaces master.body.
                UnityEngine.Object.Destroy(master.body.gameObject);
            }
            body = Example.Program.CreateBody(master);
            body.inventory.GiveItem((ItemIndex)Rampage.BiscoLeashItemID, 1);
            Rampage.rampageTracker = new RampageTracker();
            // Lets Rampage.Update pick up the new body as currBody; until then currBody is the
            // destroyed one and kills would not count. Output is captured only after this frame,
            // so its prints stay out of the assertions.
            Time.RunFrame(0.1f);
            Console.SetOut(output);
        }

        private static RampageTracker Tracker => Rampage.rampageTracker;

        private string Output => output.ToString();

        private void Kill(int count)
        {
            for (int i = 0; i < count; i++)
            {
                GlobalEventManager.onCharacterDeathGlobal(new DamageReport { attackerBody = body });
            }
        }

        // A tick is a frame after more than a second of wall clock since the countdown's last tick.
        private static void Frames(int count, bool tick = false)
        {
            for (int i = 0; i < count; i++)
            {
                if (tick)
                {
                    // Zeroing oldTime makes the last tick look long past, so the frame ticks
                    // without waiting a real second.
                    Tracker.oldTime = 0;
                }
                Time.RunFrame(0.1f);
            }
        }

        /// <summary>
        /// Counts lines that contain the text, so a line with two matches counts once.
        /// </summary>
        private int Count(string text) => Output.Split('\n').Count(line => line.Contains(text));

        [Fact]
        public void Load_PluginHooksKillsAndStats()
        {
            Kill(1);

            Assert.Equal(1, Tracker.rampageCounter);
            // One kill already adds 1% to the base damage of 12.
            Assert.Equal(12f * 1.01f, body.damage, 4);
        }

        [Fact]
        public void KillStreak_GrowsBonusesAndStatsOnlyForThePlayersKills()
        {
            Kill(40);
            // A kill by another body leaves the streak at 40.
            GlobalEventManager.onCharacterDeathGlobal(new DamageReport { attackerBody = new GameObject("Lemurian").AddComponent<CharacterBody>() });

            Assert.Equal(40, Tracker.rampageCounter);
            // 40 kills with one leash give +40% damage and +20% move speed.
            Assert.Equal(12f * 1.4f, body.damage, 4);
            Assert.Equal(7f * 1.2f, body.moveSpeed, 4);
        }

        [Fact]
        public void Countdown_PausesAndResetsOnceAtZero()
        {
            Kill(20);
            Time.timeScale = 0f;
            // With the time scale at 0, the tick leaves the countdown at 3.
            Frames(1, tick: true);
            Time.timeScale = 1f;
            Assert.Equal(3f, Tracker.rampageTimer);

            // Two ticks take the countdown to 1 with the streak still standing; the third reaches
            // 0, resets the streak and removes the damage bonus.
            Frames(2, tick: true);
            Assert.Equal(20, Tracker.rampageCounter);
            Frames(1, tick: true);
            Assert.Equal(0, Tracker.rampageCounter);
            Assert.Equal(12f, body.damage);

            Tracker.rampageCounter = 5;
            // A counter set by hand after the reset survives the next tick, so the reset happens
            // once at zero and not on every tick.
            Frames(1, tick: true);
            Assert.Equal(5, Tracker.rampageCounter);
        }

        [Fact]
        public void Milestones_AnnounceEachTierOnceAndAgainAfterAReset()
        {
            Kill(14);
            Assert.Equal(0, Count("chat:"));
            Kill(1);
            // The 15th kill is the first one announced, naming the player and the count.
            Assert.Matches("chat: .*(Player1.*15|15.*Player1)", Output);
            Kill(14);
            Assert.Equal(1, Count("chat:"));

            Tracker.rampageCounter = 519;
            Kill(2);
            // Jumping to 519 and killing twice reaches tier 13 with a single new announcement.
            Assert.Equal(13, Tracker.currentTier);
            Assert.Equal(2, Count("chat:"));

            // Three ticks use up the 3-second countdown and reset the streak, so the next 15 kills
            // are announced again.
            Frames(3, tick: true);
            Kill(15);
            Assert.Equal(3, Count("chat:"));
        }

        [Fact]
        public void BonusAttacks_ReachTheServerHandlers()
        {
            Kill(15);
            Frames(40);
            Assert.Equal(32, Count(Fire));

            Kill(15);
            // By this point the fire nova has finished, and no FireNovaScript is left on the body.
            Assert.Null(body.gameObject.GetComponent<FireNovaScript>());
            Assert.Contains($"blast by Player1 at (0.00, 0.00, 0.00) radius 100 damage {Rampage.DamageStat}", Output);

            Kill(15);
            Assert.Equal(45, Count("projectile Prefabs/Projectiles/MissileProjectile"));
            // Expects one missile aimed 120° round the vertical axis, 1.1 units above the body at
            // the origin.
            Assert.Contains($"at (0.00, 1.10, 0.00) toward (0.87, 0.00, -0.50) damage {body.damage}", Output);
        }

        [Fact]
        public void FireNova_FiresPlainWavesByDelayAndArcingRingsShotByShot()
        {
            var nova = body.gameObject.AddComponent<FireNovaScript>();
            nova.FireNova(body, new FNData(10f, 1));
            // The plain nova fires all 15 lightning shots inside the call, before any frame runs.
            Assert.Equal(15, Count(Lightning));
            Assert.Contains(Lightning + " by Player1 at (0.00, 1.10, 0.00) toward (0.02, 0.00, 1.00) damage 20", Output);

            nova.FireNova(body, new FNData(10f, 2, 2, arcing: false, 1000f));
            Frames(5);
            // With a delay, the second wave of 15 fire shots arrives only after more frames.
            Assert.Equal(15, Count(Fire));
            Frames(6);
            Assert.Equal(30, Count(Fire));

            nova.FireNova(body, new FNData(10f, 1, 1, arcing: true));
            Frames(5);
            // The arcing ring goes out shot by shot, so after 5 frames only part of it has fired;
            // in the end it adds 16 shots to the earlier 15.
            Assert.InRange(Count(Lightning), 16, 29);
            Frames(20);
            Assert.Equal(31, Count(Lightning));
        }

        [Fact]
        public void OnScreen_ShowsStreakAndCountdownWhileThereIsABody()
        {
            Kill(1);
            Frames(1);
            Assert.Contains("screen: RAMPAGE 1 at (1700.00, 900.00, 0.00)", Output);
            // The countdown shows the configured 3 right after the kill.
            Assert.Contains("screen: 3 at (1700.00, 860.00, 0.00)", Output);

            UnityEngine.Object.Destroy(body.gameObject);
            Frames(1);
            Assert.Null(plugin.gameObject.GetComponent<RampageUI>());

            // A bare body with no inventory or master link; the streak of 1 carries over to it on
            // screen.
            master.body = new GameObject("Player2").AddComponent<CharacterBody>();
            Frames(2);
            Assert.Equal(2, Count("screen: RAMPAGE 1"));

            var camera = CameraRigController.readOnlyInstancesList[0];
            UnityEngine.Object.Destroy(camera.gameObject);
            Frames(1);
            Assert.Null(plugin.gameObject.GetComponent<RampageUI>());
            // Restores a camera with the same viewer so that later tests still find the player.
            new GameObject("Camera").AddComponent<CameraRigController>().viewer = camera.viewer;
        }

        [Fact]
        public void Config_ResetTimerFromTheFileStartsTheCountdown()
        {
            Kill(1);

            Assert.Equal(3f, Tracker.rampageTimer);
        }

        [Fact]
        public void Item_BiscoLeashStacksScaleTheBonuses()
        {
            body.inventory.GiveItem((ItemIndex)Rampage.BiscoLeashItemID, 1);
            // The five items of another kind do not count, while two leashes double the bonus: 20
            // kills give +40% damage and +20% move speed.
            body.inventory.GiveItem(ItemAPI.Add(new ItemDef()), 5);
            Kill(20);

            Assert.Equal(12f * 1.4f, body.damage, 4);
            Assert.Equal(7f * 1.2f, body.moveSpeed, 4);
        }
    }
}
