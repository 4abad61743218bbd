/*
 * Keeps each team's coins, battle points and cristals in arrays indexed by team 0 or 1, and
 * reports changes through events. Only the main player starts the timed income coroutines. The
 * income ticks, OnKill and both Change methods send the full arrays to the other clients by the
 * SetEcononic RPC, which replaces their copies and raises every event. Income follows Settingses
 * as consecutive stages, each with its own tick interval and amounts.
 */
using System;
using System.Collections;
using Assets._Scripts.All;
using Assets._Scripts.Game.GamePlayer;
using UnityEngine;

namespace Assets._Scripts.Game
{
    public class Economic : Photon.MonoBehaviour
    {
        public byte[] CommandCristals = {2, 2};
        public EconomicSettings[] Settingses;
        public float[] CommandCoins;
        public float[] CommandBattlePoints;

        private readonly float[] _commangAditiveCost = new float[2];
        private readonly int[] _ints = {10, 10};

        public event Action<byte, float> OnCoinCountUpdate;
        public event Action<byte, byte> OnCristalCountUpdate;
        public event Action<byte, float> OnBattlePointUpdate;

        void Start()
        {
            // Income starts when the NetServices on this same object reports a player connecting.
            GetComponent<NetServices>().OnPlayerConnect += StartEconomic;
        }

        public void StartEconomic()
        {
            if (!NetServices.Instance.IsMainPlayer)
                return;
            StartCoroutine(_AdderCoin());
             StartCoroutine(_AdderBattlePoint());
        }


        /// <summary>
        /// Rewards the team opposite the killed target. A tower gives 150 coins and any other
        /// building gives nothing. A unit gives a sixtieth of the gold of the unit that its
        /// UnitData.linkedKey points to in the owner's settings.
        /// </summary>
        public void OnKill(ObjectStats _stats, Target _target)
        {
            if (_stats == null)
                return;
            if (_target == null)
                return;
            byte commandId = 0;
            if (_target.CommandId == 0)
                commandId = 1;
            if (_stats.isBuilding)
            {
                if (_target.name.Contains("Tower"))
                { 
                    CommandCoins[commandId] += 150;
                    EmitCoinEffect(_target, commandId);
                    ChangeCommandCoins(commandId, CommandCoins[commandId]);
                }
                return;
            }
            // The owner is picked by the target's team: 0 means Player's settings and anything
            // else means Opponent's. Any exception in the block below, such as a missing key, is
            // discarded and the remaining steps are skipped.
            var key = NetServices.NameToKey(_target.name);
            var owner = _target.CommandId == 0
                ? CrossSettings.BattleSettings.Player
                : CrossSettings.BattleSettings.Opponent;
            try
            {
                var unit = owner.Units[owner.Units[key].UnitData.linkedKey];
                CommandCoins[commandId] += unit.UnitData.gold/60;
                EmitCoinEffect(_target, commandId);
                if(OnCoinCountUpdate != null)
                OnCoinCountUpdate(commandId,CommandCoins[commandId]);
                photonView.RPC("SetEcononic", PhotonTargets.Others, CommandCoins, CommandBattlePoints, CommandCristals);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows the coin burst only when the rewarded team is the local one, meaning team 0 on the
        /// main player and team 1 on the other client. Nothing is shown if the pool has no idle
        /// effect.
        /// </summary>
        private void EmitCoinEffect(Target _target, byte cmd)
        {
            if(NetServices.Instance.IsMainPlayer && cmd == 0|| !NetServices.Instance.IsMainPlayer && cmd == 1)
            {
                var eff = EffectPool.Instance.GetLocalFreeEffect(LocalEffect.FX_CoinUnitDeath);
                if (eff == null)
                    return;
                eff.transform.position = _target.transform.position + new Vector3(0, 2, 0);
                eff.Play();
            }
        }

        /// <summary>
        /// No value changes here; for a building with a BattlePointHolder it only resends the
        /// arrays and reports that holder team's battle points.
        /// </summary>
        public void OnBuild(GameObject building)
        {
            var holder = building.GetComponent<BattlePointHolder>();
            if (holder == null)
                return;
            photonView.RPC("SetEcononic", PhotonTargets.Others, CommandCoins, CommandBattlePoints, CommandCristals);
            if(OnBattlePointUpdate != null)
            OnBattlePointUpdate(holder.CommandId, CommandBattlePoints[holder.CommandId]);
        }


        private IEnumerator _AdderCoin()
        {
            if(OnCoinCountUpdate != null)
                OnCoinCountUpdate(0, CommandCoins[0]);
            if (OnCoinCountUpdate != null)
                OnCoinCountUpdate(1, CommandCoins[1]);
            // Ticks start 5 s after launch, and elapsed time is counted from that point.
            yield return new WaitForSeconds(5);
            float time = 0;
            for (var index = 0; index < Settingses.Length; index++)
            {
                // A stage keeps ticking while the next stage's Time is still ahead of the elapsed
                // time, and the last stage ticks forever. Example: stages at Time 0 every 1 s and
                // Time 10 every 2 s tick at 1..10, then every 2 s from 12 on. An empty Settingses
                // gives no ticks.
                while (index + 1 == Settingses.Length || Settingses[index + 1].Time > time)
                {
                    yield return new WaitForSeconds(Settingses[index].DeltaTimeCoin);
                    time += Settingses[index].DeltaTimeCoin;
                    for (byte i = 0; i < CommandCoins.Length; i++)
                    {
                        CommandCoins[i] += Settingses[index].AditiveCoin;
                        if(OnCoinCountUpdate != null)
                        OnCoinCountUpdate(i, CommandCoins[i]);
                    }
                    photonView.RPC("SetEcononic", PhotonTargets.Others, CommandCoins, CommandBattlePoints, CommandCristals);
                }
            }
        }

        private IEnumerator _AdderBattlePoint()
        {
            if (OnBattlePointUpdate != null)
                OnBattlePointUpdate(0, CommandBattlePoints[0]);
            if (OnBattlePointUpdate != null)
                OnBattlePointUpdate(1, CommandBattlePoints[1]);
            yield return new WaitForSeconds(5);
            float time = 0;
            for (var index = 0; index < Settingses.Length; index++)
            {
                // Uses the same staging as the coin loop, with its own elapsed time and the
                // battle-point interval.
                while (index + 1 == Settingses.Length || Settingses[index + 1].Time > time)
                {
                    yield return new WaitForSeconds(Settingses[index].DeltaTimeBattlePoint);
                    time += Settingses[index].DeltaTimeBattlePoint;
                    for (byte i = 0; i < CommandBattlePoints.Length; i++)
                    {
                        CommandBattlePoints[i] += Settingses[index].AditiveBattlePoint;
                        if (OnBattlePointUpdate != null)
                            OnBattlePointUpdate(i, CommandBattlePoints[i]);
                    }
                    photonView.RPC("SetEcononic", PhotonTargets.Others, CommandCoins, CommandBattlePoints, CommandCristals);
                }
            }
        }

        /// <summary>
        /// Sets an absolute value rather than an increment, so callers pass the new total.
        /// </summary>
        public void ChangeCommandCoins(byte command, float value)
        {
            CommandCoins[command] = value;
            if(OnCoinCountUpdate != null)
                OnCoinCountUpdate(command, value);
            photonView.RPC("SetEcononic", PhotonTargets.Others, CommandCoins, CommandBattlePoints, CommandCristals);
        }

        public void ChangeCommandBattlePoints(byte command, float value)
        {
            CommandBattlePoints[command] = value;
            if (OnBattlePointUpdate != null)
                OnBattlePointUpdate(command, value);
            photonView.RPC("SetEcononic", PhotonTargets.Others, CommandCoins, CommandBattlePoints, CommandCristals);
        }

        private void EconomicBuildingReg(byte commandId, float cost)
        {
            _commangAditiveCost[commandId] += cost;
        }


        /// <summary>
        /// Replaces the local arrays with the received ones. The loop runs over coins, so
        /// battlePoints and cristals must be at least as long.
        /// </summary>
        [PunRPC]
        public void SetEcononic(float[] coins, float[] battlePoints, byte[] cristals)
        {
            CommandCoins = coins;
            CommandBattlePoints = battlePoints;
            CommandCristals = cristals;
            for (byte i = 0; i < coins.Length; i++)
            {
                if(OnCoinCountUpdate != null)
                OnCoinCountUpdate(i, coins[i]);
                if (OnBattlePointUpdate != null)
                    OnBattlePointUpdate(i, CommandBattlePoints[i]);
                if (OnCristalCountUpdate != null)
                    OnCristalCountUpdate(i, CommandCristals[i]);
            }
        }


        [Serializable]
        public class EconomicSettings
        {
            public float Time;
            public float DeltaTimeCoin;
            public float DeltaTimeBattlePoint;
            public float AditiveCoin;
            public float AditiveBattlePoint;
        }
    }
}
