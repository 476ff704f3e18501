/*
 * Fires rings of projectiles around a character, spaced evenly in yaw about its aim direction. It
 * can fire one immediate ring, several rings separated by a delay, or arcing rings whose
 * projectiles leave one after another. FireNova stores the settings from an FNData and schedules
 * the wave methods by name. Each wave then calls FireProjectiles once per angle, which reads the
 * stored damage and projectile id when it fires.
 */
using System.Collections;
using MiniRpcLib;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace Rampage
{
    internal class FireNovaScript : MonoBehaviour
    {
        private CharacterBody _userCharacterBody;
        private Transform _transform;
        private Vector3 _upVec;
        private Vector3 _angVec;
        private float _ang;

        private int _waveCount;
        private int _projId;
        private bool _arcing;
        private float _damage;

        private float _ratio;


        private void Start()
        {
            _waveCount = -1;
            _arcing = false;

            _ratio = 1f;
        }

        public void FireNova(CharacterBody userCharacterBody, FNData data)
        {
            _userCharacterBody = userCharacterBody;
            _damage = data.Damage;
            _waveCount = data.WaveCount;
            _arcing = data.Arcing;
            // Turns the delay into waves per second, so i / _ratio equals i * DelayMilliSeconds /
            // 1000 seconds; with 500 ms, the third wave (i = 2) starts after 1 s. With the default
            // 0 ms the ratio is infinite and every offset is 0.
            _ratio = 1000f / data.DelayMilliSeconds;
            _projId = data.ProjId;
            if (_waveCount == 1 && !_arcing)
            {
                WaveSpawner();
            }
            else if (_arcing)
            {
                for (int i = 0; i < _waveCount; i++)
                {
                    // Invoke finds the method by its string name, so renaming a wave method breaks
                    // scheduling. Each arcing wave waits an extra 1.5 s per index, which equals
                    // the delay of its last projectile.
                    Invoke("WaveSpawnerArcing", (i / _ratio) + (1.5f * i));
                }
            }
            else
            {
                for (int i = 0; i < _waveCount; i++)
                {
                    Invoke("WaveSpawner", (i / _ratio));
                }
            }
        }

        private void WaveSpawner()
        {
            // Angles 1, 25, ..., 337 give 15 projectiles per ring.
            _ang = 1f;
            while (_ang <= 360)
            {
                FireProjectiles(_ang, _projId);
                _ang = _ang + 24f;
            }
        }

        private void WaveSpawnerArcing()
        {
            _ang = 1f;
            var i = 0f;
            // The bound of 361 admits one more angle than WaveSpawner, so an arcing ring fires 16
            // projectiles, each 0.1 s after the one before.
            while (_ang <= 361)
            {
                StartCoroutine(DelayedFireProjectile(_ang, i / 10, _projId));
                _ang = _ang + 24;
                i++;
            }
        }

        private IEnumerator DelayedFireProjectile(float ang, float delay, int projID)
        {
            yield return new WaitForSeconds(delay);
            FireProjectiles(ang, projID);
            yield return null;
        }

        private void FireProjectiles(float ang, int projID)
        {
            // Creates the prefabs on first use if either is missing.
            if (!Rampage.LightningProj || !Rampage.FireProj)
            {
                Rampage.InitPrefabs();
            }

            _transform = _userCharacterBody.gameObject.transform;
            _upVec = new Vector3(0, 1.1f, 0);
            // Rotates the current aim direction about the vertical axis, so the ring follows where
            // the user is aiming at the moment each projectile fires.
            _angVec = Quaternion.Euler(0, ang, 0) * _userCharacterBody.gameObject.GetComponent<InputBankTest>().aimDirection;
            // Any other id fires nothing. Both kinds deal double the stored damage and roll crit
            // separately for each projectile.
            if (projID == 1)
            {
                ProjectileManager.instance.FireProjectile(Rampage.LightningProj, _transform.position + _upVec,
                    Util.QuaternionSafeLookRotation(_angVec), _userCharacterBody.gameObject, _damage * 2, 0f,
                    Util.CheckRoll(_userCharacterBody.crit, _userCharacterBody.master), DamageColorIndex.Bleed, null, -1f);
            }
            else if (projID == 2)
            {
                ProjectileManager.instance.FireProjectile(Rampage.FireProj, _transform.position + _upVec,
                    Util.QuaternionSafeLookRotation(_angVec), _userCharacterBody.gameObject, _damage * 2, 0f,
                    Util.CheckRoll(_userCharacterBody.crit, _userCharacterBody.master), DamageColorIndex.Bleed, null, -1f);
            }
        }

        public void Delete()
        {
            // Removes only this component, not the game object.
            Destroy(this);
        }
    }

    public class FNData : MessageBase
    {
        public float Damage;
        public int WaveCount;
        public int ProjId;
        public bool Arcing;
        public float DelayMilliSeconds;

        public FNData(float damage, int waveCount, int projId = 1, bool arcing = false, float delayMilliSeconds = 0f)
        {
            Damage = damage;
            WaveCount = waveCount;
            ProjId = projId;
            Arcing = arcing;
            DelayMilliSeconds = delayMilliSeconds;
        }

        /// <summary>
        /// Reads the fields in the order Serialize writes them, so the two methods must change
        /// together.
        /// </summary>
        public override void Deserialize(NetworkReader reader)
        {
            Damage = reader.ReadSingle();
            WaveCount = reader.ReadInt32();
            ProjId = reader.ReadInt32();
            Arcing = reader.ReadBoolean();
            DelayMilliSeconds = reader.ReadSingle();
        }

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(Damage);
            writer.Write(WaveCount);
            writer.Write(ProjId);
            writer.Write(Arcing);
            writer.Write(DelayMilliSeconds);
        }
    }
}
