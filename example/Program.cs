/*
 * Builds a small game scene from the stub classes, loads the Rampage plugin, gives the player
 * Bisco's Leash and simulates a run of kills frame by frame. CreatePlayer must run before
 * CreateBody, because the body is hung on the master it returns. The plugin then finds that body
 * each frame through the camera's viewer chain, so kills raised here count toward its streak.
 */
using System;
using System.Threading;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace Rampage.Example
{
    // The host's part: what the game holds before a mod runs, the loader's AddComponent, then K kills with N Bisco's Leash.
    public static class Program
    {
        /// <summary>
        /// Creates the singletons whose Awake stores a static instance. It then links the camera's
        /// viewer to the user, controller and master, the chain Rampage.Update walks to find the
        /// body. The returned master has no body yet.
        /// </summary>
        public static CharacterMaster CreatePlayer()
        {
            new GameObject("Application").AddComponent<RoR2Application>();
            new GameObject("ProjectileManager").AddComponent<ProjectileManager>();
            new GameObject("Run").AddComponent<Run>();
            var player = new GameObject("Player");
            var master = player.AddComponent<CharacterMaster>();
            var user = player.AddComponent<NetworkUser>();
            user.masterController = player.AddComponent<PlayerCharacterMasterController>();
            user.masterController.master = master;
            new GameObject("Camera").AddComponent<CameraRigController>().viewer = user;
            return master;
        }

        public static CharacterBody CreateBody(CharacterMaster master)
        {
            var bodyObject = new GameObject("Player1");
            // Setting master.body is what makes GetBody return this body.
            var body = master.body = bodyObject.AddComponent<CharacterBody>();
            body.master = master;
            body.baseDamage = 12f;
            body.baseMoveSpeed = 7f;
            body.inventory = bodyObject.AddComponent<Inventory>();
            bodyObject.AddComponent<InputBankTest>().aimDirection = Vector3.forward;
            // Fills damage and moveSpeed from the bases; with no streak they come out as 12 and 7.
            body.RecalculateStats();
            return body;
        }

        public static void Main(string[] args)
        {
            // Defaults to 50 kills and one stack; an argument that is not a number makes int.Parse
            // throw.
            int kills = args.Length > 0 ? int.Parse(args[0]) : 50;
            int stacks = args.Length > 1 ? int.Parse(args[1]) : 1;
            var body = CreateBody(CreatePlayer());
            new GameObject("BepInEx").AddComponent<Rampage>();
            body.inventory.GiveItem((ItemIndex)Rampage.BiscoLeashItemID, stacks);
            Console.WriteLine($"{kills} kills with {stacks} Bisco's Leash");
            // Frames of 50 ms in real time, a kill every third one, until the streak has reset (at most an hour).
            for (int frame = 0; frame < 72000 && (kills > 0 || Rampage.rampageTracker.rampageCounter > 0); frame++)
            {
                // Runs before the first kill so that Update has already set currBody; otherwise
                // the kill at frame 0 would not match and would go uncounted.
                Time.RunFrame(0.05f);
                if (kills > 0 && frame % 3 == 0)
                {
                    GlobalEventManager.onCharacterDeathGlobal(new DamageReport { attackerBody = body });
                    kills--;
                }
                Thread.Sleep(50);
            }
            // Rampage.Update writes the counter to the screen before calling UpdateTimer, so the
            // frame that ends the streak still shows the old count; this extra frame shows the
            // reset one.
            Time.RunFrame(0.05f);
        }
    }
}
