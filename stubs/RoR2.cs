// Stand-in for the game's API (RoR2, RoR2.Projectile), not the game: what the mod calls, with chat, projectiles and blasts printed.
using System;
using System.Collections.Generic;
using R2API;
using UnityEngine;

namespace RoR2
{
    public enum ItemIndex
    {
    }

    public enum ItemTier
    {
        Tier2
    }

    public enum DamageColorIndex
    {
        Default,
        Bleed
    }

    public class ItemDef
    {
        public string name;
        public string pickupToken;
        public string descriptionToken;
        public ItemTier tier;
    }

    public class RoR2Application : MonoBehaviour
    {
        public static RoR2Application instance;
        public Canvas mainCanvas;

        private void Awake()
        {
            instance = this;
            mainCanvas = new GameObject("MainCanvas").AddComponent<Canvas>();
        }
    }

    public class Run : MonoBehaviour
    {
        public static Run instance;

        private void Awake() => instance = this;
    }

    public class CameraRigController : MonoBehaviour
    {
        public static readonly List<CameraRigController> readOnlyInstancesList = new List<CameraRigController>();
        public NetworkUser viewer;

        private void Awake() => readOnlyInstancesList.Add(this);

        private void OnDestroy() => readOnlyInstancesList.Remove(this);
    }

    public class NetworkUser : MonoBehaviour
    {
        public PlayerCharacterMasterController masterController;
    }

    public class PlayerCharacterMasterController : MonoBehaviour
    {
        public CharacterMaster master;
    }

    public class CharacterMaster : MonoBehaviour
    {
        public CharacterBody body;

        public CharacterBody GetBody() => body;
    }

    public class CharacterBody : MonoBehaviour
    {
        public CharacterMaster master;
        public Inventory inventory;
        public float baseDamage;
        public float baseMoveSpeed;
        public float damage;
        public float moveSpeed;
        public float crit;

        // The stand-in names the player after the body's object.
        public string GetUserName() => name;

        /// <summary>
        /// Only damage and moveSpeed are derived here, as base × (1 + hook sums); the game's
        /// RecalculateStats also applies level, items and every other stat.
        /// </summary>
        public void RecalculateStats()
        {
            var args = new RecalculateStatsAPI.StatHookEventArgs();
            RecalculateStatsAPI.Apply(this, args);
            damage = baseDamage * (1f + args.damageMultAdd);
            moveSpeed = baseMoveSpeed * (1f + args.moveSpeedMultAdd);
        }
    }

    public class Inventory : MonoBehaviour
    {
        private readonly Dictionary<ItemIndex, int> stacks = new Dictionary<ItemIndex, int>();

        public int GetItemCount(ItemIndex itemIndex) => stacks.TryGetValue(itemIndex, out var count) ? count : 0;

        public void GiveItem(ItemIndex itemIndex, int count) => stacks[itemIndex] = GetItemCount(itemIndex) + count;
    }

    public class InputBankTest : MonoBehaviour
    {
        public Vector3 aimDirection;
    }

    public class DamageReport
    {
        public CharacterBody attackerBody;
    }

    public static class GlobalEventManager
    {
        // A field, so that the host's part raises a death by calling it.
        public static Action<DamageReport> onCharacterDeathGlobal;
    }

    public static class Chat
    {
        public class SimpleChatMessage
        {
            public string baseToken;
        }

        /// <summary>
        /// Only prints the token; the game sends the message to every player's chat.
        /// </summary>
        public static void SendBroadcastChat(SimpleChatMessage message) => Console.WriteLine($"chat: {message.baseToken}");
    }

    public class BlastAttack
    {
        public GameObject attacker;
        public Vector3 position;
        public float radius;
        public float baseDamage;

        /// <summary>
        /// Only prints; the game's BlastAttack damages the bodies within the radius.
        /// </summary>
        public void Fire() => Console.WriteLine($"blast by {attacker.name} at {position} radius {radius} damage {baseDamage}");
    }

    public static class Util
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// Ignores master; the game also applies the master's luck to the roll.
        /// </summary>
        public static bool CheckRoll(float percentChance, CharacterMaster master) => random.NextDouble() * 100.0 < percentChance;

        public static Quaternion QuaternionSafeLookRotation(Vector3 forward) => Quaternion.Euler(
            (float)(-Math.Atan2(forward.y, Math.Sqrt(forward.x * forward.x + forward.z * forward.z)) * 180.0 / Math.PI),
            (float)(Math.Atan2(forward.x, forward.z) * 180.0 / Math.PI), 0f);
    }
}

namespace RoR2.Projectile
{
    public class ProjectileManager : MonoBehaviour
    {
        public static ProjectileManager instance;

        private void Awake() => instance = this;

        /// <summary>
        /// Only prints; the game spawns the prefab as a moving projectile.
        /// </summary>
        public void FireProjectile(GameObject prefab, Vector3 position, Quaternion rotation, GameObject owner, float damage, float force,
            bool crit, DamageColorIndex damageColorIndex, GameObject target, float speedOverride) =>
            Console.WriteLine($"projectile {prefab.name} by {owner.name} at {position} toward {rotation * Vector3.forward} damage {damage} crit {crit}");
    }
}
