/*
 * Tracks a streak that each PlusOne call extends, turns its count into bonus damage and move
 * speed, and at each kill threshold broadcasts a chat message and sends that tier's rewards
 * through the static Rampage senders. PlusOne refills the countdown, raises the counter and asks
 * CheckThreshold whether a new tier was reached, which triggers ExecuteTier. UpdateTimer must be
 * called repeatedly to count down in whole seconds and clear the streak once it expires.
 */
using System;
using System.Linq;
using RoR2;

namespace Rampage
{
    public class RampageTracker
    {
        /// <summary>
        /// Ascending thresholds where index i marks tier i+1, so CheckThreshold relies on them
        /// staying sorted and having exactly 13 entries.
        /// </summary>
        public int[] rampageTiers;

        public int currentTier;

        /// <summary>
        /// Last tier announced; a tier fires only when the computed tier differs from this, and it
        /// goes back to 0 when a streak expires.
        /// </summary>
        public int oldTier;

        public float rampageTimer;

        /// <summary>
        /// Timer value from the previous tick, so the streak is cleared only on the tick where the
        /// timer first reaches zero.
        /// </summary>
        public float oldRtimer;

        public int rampageCounter;

        public float incDamage;

        public float incMoveSpeed;

        public long time;

        public long oldTime;

        public string[] messages = new string[5];

        public RampageTracker()
        {
            rampageTiers = new int[13]
            {
                15, 30, 45, 70, 100, 135, 175, 220, 270, 325,
                385, 450, 520
            };
            rampageTimer = 0f;
            rampageCounter = 0;
            // Fills messages only if Rampage.currBody is already set; otherwise the entries stay
            // null until CheckThreshold refills them.
            UpdateMsg();
        }

        public void PlusOne()
        {
            if (Run.instance != null)
            {
                int itemCount = Rampage.currBody.inventory.GetItemCount((ItemIndex)Rampage.BiscoLeashItemID);
                // Every call refills the countdown from config, so the streak lasts as long as
                // calls come faster than that many seconds.
                rampageTimer = Rampage.resetTimerConfig.Value;
                rampageCounter++;
                // Bonus grows per item stack for every 20 counts: with 40 counts and 2 items,
                // damage is 40/20*0.4 = 0.8 and move speed 40/20*0.2 = 0.4.
                incDamage = rampageCounter / 20f * (0.2f * itemCount);
                incMoveSpeed = rampageCounter / 20f * (0.1f * itemCount);
                // Recalculates the body seen by the first camera, not currBody, so the new bonuses
                // apply right away.
                if (CameraRigController.readOnlyInstancesList.First().viewer.masterController.master.GetBody())
                {
                    CameraRigController.readOnlyInstancesList.First().viewer.masterController.master.GetBody().RecalculateStats();
                }

                if (CheckThreshold())
                {
                    ExecuteTier();
                }
            }
        }

        public void UpdateTimer()
        {
            if (UnityEngine.Time.timeScale == 0f || RoR2.Run.instance == null)
            {
                return;
            }
            time = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            // A pause or a missing run skips the tick. Otherwise one second is removed only after
            // more than 1000 ms of wall-clock time, so a long frame still removes just one.
            if (time - oldTime > 1000L)
            {
                rampageTimer -= 1f;
                if (rampageTimer <= 0f)
                {
                    rampageTimer = 0f;
                    // Only the step from positive to zero resets the streak, and later ticks at
                    // zero do nothing. currentTier is kept, but setting oldTier to 0 lets the
                    // first tier be announced again.
                    if (oldRtimer > 0f)
                    {
                        rampageCounter = 0;
                        oldTier = 0;
                        incDamage = 0f;
                        incMoveSpeed = 0f;
                        if (CameraRigController.readOnlyInstancesList.First().viewer.masterController.master.GetBody())
                        {
                            CameraRigController.readOnlyInstancesList.First().viewer.masterController.master.GetBody().RecalculateStats();
                        }
                    }
                }
                oldRtimer = rampageTimer;
                oldTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            }
        }

        public void UpdateMsg()
        {
            if (Rampage.currBody != null)
            {
                string text = Rampage.currBody.GetUserName();
                messages[0] = $"<style=cDeath>{text}</style> is on <style=cDeath>FIRE !</style> {rampageCounter} <style=cDeath>kills RAMPAGE</style>";
                messages[1] = $"<style=cDeath>{text}</style> is on a {rampageCounter} <style=cDeath>RAMPAGE streak !!!</style> ";
                messages[2] = $"<style=cDeath>DIE ! DIE ! DIE ! {text}</style> has killed {rampageCounter} souls already !";
                messages[3] = $"<style=cDeath>BOOOOM !</style> {rampageCounter} kills for <style=cDeath>{text}</style>";
                messages[4] = $"<style=cDeath>HAHAHAHAHA !</style> {rampageCounter} kills for <style=cDeath>{text}</style> and counting !";
            }
        }

        /// <summary>
        /// Finds the tier whose range holds the counter: 47 lies in [45,70), index 2, so tier 3.
        /// Below 15 nothing matches and it returns false, while 520 or more gives tier 13. On a new
        /// tier it refreshes the messages, broadcasts one picked at random and records the tier.
        /// </summary>
        public bool CheckThreshold()
        {
            for (int i = 0; i <= 12; i++)
            {
                if (rampageTiers[i] <= rampageCounter && (i == 12 || rampageCounter < rampageTiers[i + 1]))
                {
                    currentTier = i + 1;
                    if (currentTier != oldTier)
                    {
                        UpdateMsg();
                        RoR2.Chat.SendBroadcastChat(new RoR2.Chat.SimpleChatMessage
                        {
                            baseToken = messages[new Random().Next(messages.Length)]
                        });
                        oldTier = currentTier;
                        return true;
                    }
                }
            }
            return false;
        }

        private void CheckDuplicate()
        {
            if (Rampage.currBody.gameObject.GetComponent<FireNovaScript>() != null)
            {
                Rampage.currBody.gameObject.GetComponent<FireNovaScript>().Delete();
            }
        }

        private void ExecuteTier()
        {
            // Calls Delete on any FireNovaScript already on currBody before the new tier's rewards
            // are sent.
            CheckDuplicate();
            // Each tier sends a fixed set of payloads, with tiers 4, 10, 12 and 13 sending more
            // than one, and values outside 1–13 send nothing.
            switch (currentTier)
            {
            case 1:
                Rampage.SendFNDataToServer.Invoke(new FNData(Rampage.DamageStat, 2, 2, arcing: true), null);
                break;
            case 2:
                Rampage.SendDADataToServer.Invoke(new DAData(Rampage.DamageStat, 100f), null);
                break;
            case 3:
                Rampage.SendIntToServer.Invoke(45, null);
                break;
            case 4:
                Rampage.SendDADataToServer.Invoke(new DAData(Rampage.DamageStat, 100f), null);
                Rampage.SendIntToServer.Invoke(70, null);
                break;
            case 5:
                Rampage.SendFNDataToServer.Invoke(new FNData(Rampage.DamageStat, 2, 1, arcing: true), null);
                break;
            case 6:
                Rampage.SendIntToServer.Invoke(135, null);
                break;
            case 7:
                Rampage.SendFNDataToServer.Invoke(new FNData(Rampage.DamageStat, 5, 2, arcing: false, 1000f), null);
                break;
            case 8:
                Rampage.SendIntToServer.Invoke(220, null);
                break;
            case 9:
                Rampage.SendDADataToServer.Invoke(new DAData(Rampage.DamageStat, 100f), null);
                break;
            case 10:
                Rampage.SendIntToServer.Invoke(220, null);
                Rampage.SendDADataToServer.Invoke(new DAData(Rampage.DamageStat, 100f), null);
                break;
            case 11:
                Rampage.SendFNDataToServer.Invoke(new FNData(Rampage.DamageStat, 5, 1, arcing: true, 1f), null);
                break;
            case 12:
                Rampage.SendDADataToServer.Invoke(new DAData(Rampage.DamageStat, 100f), null);
                Rampage.SendDADataToServer.Invoke(new DAData(Rampage.DamageStat, 100f), null);
                break;
            case 13:
                Rampage.SendFNDataToServer.Invoke(new FNData(Rampage.DamageStat, 5, 2, arcing: false, 500f), null);
                Rampage.SendDADataToServer.Invoke(new DAData(Rampage.DamageStat, 100f), null);
                Rampage.SendDADataToServer.Invoke(new DAData(Rampage.DamageStat, 100f), null);
                Rampage.SendIntToServer.Invoke(135, null);
                break;
            }
        }
    }
}
