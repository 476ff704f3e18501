/*
 * Carries a damage value and a radius as a network message, writing and reading both floats in the
 * same order.
 */
using MiniRpcLib;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace Rampage
{
    public class DAData : MessageBase
    {
        public float Damage;
        public float Radius;

        public DAData(float damage, float radius)
        {
            Damage = damage;
            Radius = radius;
        }

        /// <summary>
        /// Reads the fields in the order Serialize writes them, so the two methods must change
        /// together.
        /// </summary>
        public override void Deserialize(NetworkReader reader)
        {
            Damage = reader.ReadSingle();
            Radius = reader.ReadSingle();
        }

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(Damage);
            writer.Write(Radius);
        }
    }
}
