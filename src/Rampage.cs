/*
 * Adds Bisco's Leash as an item and turns kills by the local player's body into a streak that
 * raises that body's damage and move speed. Awake binds the reset time, registers the item, loads
 * three projectile prefabs, creates the shared tracker and registers three server actions. Each
 * action works on the sending user's body: a fire nova, a blast around its position, or a ring of
 * missiles. Two hooks tie the tracker in: deaths by currBody add to the streak, and stat
 * recalculation adds the tracker's bonuses. Update finds currBody each frame, keeps the on-screen
 * counter and countdown current, then advances the tracker's timer.
 */
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using MiniRpcLib;
using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace Rampage
{
    [BepInPlugin(ModGuid, "Rampage", "1.0.0")]
    public class Rampage : BaseUnityPlugin
    {
        public const string ModGuid = "com.rampage.rampage";

        /// <summary>
        /// Refreshed in every Update from the first camera's viewer; only this body's kills count,
        /// and only it gets the bonuses.
        /// </summary>
        public static CharacterBody currBody;

        /// <summary>
        /// Copied from currBody.damage on each frame that has a body, so it can lag behind a stat
        /// change made since that frame.
        /// </summary>
        public static float DamageStat;

        public static int BiscoLeashItemID;

        public static ConfigEntry<float> resetTimerConfig;

        public static IRpcAction<FNData> SendFNDataToServer;

        public static IRpcAction<DAData> SendDADataToServer;

        public static IRpcAction<int> SendIntToServer;

        public static GameObject LightningProj;

        public static GameObject FireProj;

        public static GameObject MissileProj;

        public static RampageTracker rampageTracker;

        private RampageUI rampageUI;

        public void Awake()
        {
            // Defaults to 10 seconds; a value already in the plugin's config file wins, as the
            // tests' value of 3 shows.
            resetTimerConfig = Config.Bind("Rampage", "ResetTimer", 10f, "Seconds without a kill before the streak resets.");
            BiscoLeashItemID = (int)ItemAPI.Add(new ItemDef
            {
                name = "Bisco's Leash",
                pickupToken = "Kill streaks raise damage and move speed.",
                descriptionToken = "Per 20 kills of a streak: +20% damage, +10% move speed (per stack).",
                tier = ItemTier.Tier2
            });
            InitPrefabs();
            rampageTracker = new RampageTracker();

            var miniRpc = MiniRpc.CreateInstance(ModGuid);
            SendFNDataToServer = miniRpc.RegisterAction(Target.Server, (NetworkUser user, FNData data) =>
            {
                CharacterBody body = user.masterController.master.GetBody();
                // Each call adds another FireNovaScript to the body rather than reusing one.
                body.gameObject.AddComponent<FireNovaScript>().FireNova(body, data);
            });
            SendDADataToServer = miniRpc.RegisterAction(Target.Server, (NetworkUser user, DAData data) =>
            {
                CharacterBody body = user.masterController.master.GetBody();
                new BlastAttack
                {
                    attacker = body.gameObject,
                    position = body.transform.position,
                    radius = data.Radius,
                    baseDamage = data.Damage
                }.Fire();
            });
            SendIntToServer = miniRpc.RegisterAction(Target.Server, (NetworkUser user, int count) =>
            {
                CharacterBody body = user.masterController.master.GetBody();
                // Spreads count missiles evenly around the vertical axis, 1.1 units above the
                // body. With count 45, i = 15 gives 360 × 15 / 45 = 120°, so the direction is
                // (0.87, 0, -0.50). A count of 0 fires nothing and never divides. Crit is rolled
                // once per missile.
                for (int i = 0; i < count; i++)
                {
                    ProjectileManager.instance.FireProjectile(MissileProj, body.transform.position + new Vector3(0, 1.1f, 0),
                        Util.QuaternionSafeLookRotation(Quaternion.Euler(0, 360f * i / count, 0) * Vector3.forward), body.gameObject, body.damage, 0f,
                        Util.CheckRoll(body.crit, body.master), DamageColorIndex.Default, null, -1f);
                }
            });

            GlobalEventManager.onCharacterDeathGlobal += report =>
            {
                // The currBody check stops a death with no attacker from matching a missing body,
                // because both would compare equal to null.
                if (currBody && report.attackerBody == currBody)
                {
                    rampageTracker.PlusOne();
                }
            };
            RecalculateStatsAPI.GetStatCoefficients += (sender, args) =>
            {
                if (sender == currBody)
                {
                    // These sums feed the base × (1 + mult) of RecalculateStats; the tests expect
                    // 40 kills to give 12 × 1.4 damage and 7 × 1.2 move speed.
                    args.damageMultAdd += rampageTracker.incDamage;
                    args.moveSpeedMultAdd += rampageTracker.incMoveSpeed;
                }
            };
        }

        public void Update()
        {
            // The ?. only covers an empty camera list; with no camera, currBody becomes null and
            // the UI block is skipped.
            currBody = CameraRigController.readOnlyInstancesList.FirstOrDefault()?.viewer.masterController.master.GetBody();
            if (currBody)
            {
                DamageStat = currBody.damage;
                if (!rampageUI)
                {
                    // Created once, on the first frame with a body; positions 1 and 2 are the
                    // counter line and the countdown line.
                    rampageUI = gameObject.AddComponent<RampageUI>();
                    rampageUI.SetPosition(new Vector3(1700f, 900f, 0f), 1);
                    rampageUI.SetPosition(new Vector3(1700f, 860f, 0f), 2);
                }
                rampageUI.RampageCounterUI.text = $"RAMPAGE {rampageTracker.rampageCounter}";
                rampageUI.RampageCounterTimerUI.text = $"{rampageTracker.rampageTimer}";
            }
            // Runs every frame, with or without a body, and after the text is written, so the
            // screen trails the tracker by one frame.
            rampageTracker.UpdateTimer();
        }

        public static void InitPrefabs()
        {
            LightningProj = Resources.Load<GameObject>("Prefabs/Projectiles/MageLightningBombProjectile");
            FireProj = Resources.Load<GameObject>("Prefabs/Projectiles/MageFireboltBasic");
            MissileProj = Resources.Load<GameObject>("Prefabs/Projectiles/MissileProjectile");
        }
    }
}
