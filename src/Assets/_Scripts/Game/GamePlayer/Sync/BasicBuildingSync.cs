/*
 * Writes a building's state into a 21-byte buffer on the sender and reads it back on the receiver.
 * SendData writes a header, which is the state id byte followed by the PhotonView view id. It then
 * adds only the blocks whose values changed since the last send: team, health and position.
 * Position goes out whenever health changes or a resend is flagged. GetData decodes the blocks in
 * order and passes each value to the handler registered in StateActions. ResetComponent flags team
 * and position for resend and does so again each time a player connects. SysReinit lets only the
 * controller send.
 */
using System;
using Photon;
using UnityEngine;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.GamePlayer.OrderableActions;

namespace Assets._Scripts.Game.GamePlayer.Sync
{
    using Component = UnityEngine.Component;
    using Random = UnityEngine.Random;
    using AddComponentMenu = UnityEngine.AddComponentMenu;

    [AddComponentMenu("PlayerObject/Sync/TowerSync")]

    class BasicBuildingSync : PlayerDataHandler, IPlayerComponent
    {
        private float _privHp;
        /// <summary>
        /// 21 bytes is the header (5) plus team (2), health (5) and position (9), which is the most
        /// one SendData call writes.
        /// </summary>
        private const int MaxByfferSize = 21;

        /// <summary>
        /// The field starts at -1, which no byte id can equal, so the first send always includes
        /// the team.
        /// </summary>
        private int _privCommandID = -1;

        private byte[] _buffer = new byte[MaxByfferSize];
        private Target _target;

        private bool _neadPositionSync = false;

        private bool _neadIdSync = false;

        public override byte[] Buffer
        {
            get
            {
                return _buffer;
            }
        }

        public override void GetData(byte[] data, int offset)
        {
            // Each block starts with a one-byte state key. Reading stops at the end of the data or
            // at an Id key, which is the key SendData writes at the start of every record.
            while (offset < data.Length)
            {
                ObjectStateId key;

                DeserealizeBlock(out key, data, ref offset);

                switch (key)
                {
                    case ObjectStateId.Id:
                        return;
                    case ObjectStateId.CommandId:
                        byte commandId;
                        DeserealizeBlock(out commandId, data, ref offset);
                        InvokeData(key, commandId);
                        break;
                    case ObjectStateId.Hp:
                        float hp;
                        DeserealizeBlock(out hp, data, ref offset);
                        InvokeData(key, hp);
                        // IsDeath true is raised for every health block at or below zero. This
                        // reader never raises a false death flag.
                        if (hp <= 0)
                        {
                            InvokeData(ObjectStateId.IsDeath, true);
                        }
                        break;
                    case ObjectStateId.Position:
                        float x;
                        float z;
                        DeserealizeBlock(out x, data, ref offset);
                        DeserealizeBlock(out z, data, ref offset);
                        InvokeData(key, x, z);
                        break;
                    case ObjectStateId.UseEffects:
                        if (EffectController == null)
                        {
                           break;
                        }
                        // A UseEffects block is a count byte followed by that many effect id
                        // bytes. Each id is passed to the handler as an ObjectEffect.
                        byte effectCount;
                        DeserealizeBlock(out effectCount, data, ref offset);
                        for (int i = 0; i < effectCount; i++)
                        {
                            DeserealizeBlock(out byte effectId, data, ref offset);
                            InvokeData(key, (ObjectEffect)effectId);
                        }
                        break;
                }
            }
        }

        private void InvokeData(ObjectStateId state, params object[] objects)
        {
            // Keys with no registered handler are decoded and then dropped. DynamicInvoke matches
            // the boxed arguments to the delegate's parameters at run time.
            if (StateActions.ContainsKey(state))
            {
                StateActions[state].DynamicInvoke(objects);
            }
        }

        public override int SendData()
        {
            int offset = 0;

            Serialize((byte)ObjectStateId.Id, Buffer, ref offset);
            Serialize(PhotonView.viewID, Buffer, ref offset);


            // _neadIdSync forces the team to be sent again even when it has not changed, for
            // example after a reset or a player connect.
            if (_privCommandID != _target.CommandId || _neadIdSync)
            {
                _neadIdSync = false;
                _privCommandID = _target.CommandId;
                Serialize((byte)(ObjectStateId.CommandId), Buffer, ref offset);
                Serialize(_target.CommandId, Buffer, ref offset);
            }

            // The comparison is exact, so any change in health sends a block.
            if (_privHp != _target.Hp)
            {
                _privHp = _target.Hp;
                Serialize((byte)(ObjectStateId.Hp), Buffer, ref offset);
                Serialize(_privHp, Buffer, ref offset);

                // Position is sent along with every health change, in the same record.
                _neadPositionSync = true;
            }

            if (_neadPositionSync)
            {
                _neadPositionSync = false;
                Serialize((byte)(ObjectStateId.Position), Buffer, ref offset);
                Serialize(transform.position.x, Buffer, ref offset);
                Serialize(transform.position.z, Buffer, ref offset);
            }


            // An offset of 5 means only the header was written. The method returns 0 to mean
            // nothing to send, unless the EffectController has pending target or used effects, in
            // which case the 5-byte header still goes out.
            if (offset == 5)
            {
                if (EffectController != null)
                {
                    if (EffectController.TargetEffectsBuffer.Count > 0)
                    {
                        return offset;
                    }

                    if (EffectController.UsedEffectsBuffer.Count > 0)
                    {
                        return offset;
                    }
                }

                return 0;
            }

            return offset;
        }

        public override void Init()
        {
            base.Init();
            _target = GetComponent<Target>();
            // Seeding _privHp keeps the first send from including health unless it changes after
            // Init.
            _privHp = _target.Hp;
        }

        public void Stop()
        {
            enabled = false;
        }

        public void ResetComponent()
        {
            _privHp = _target.Hp;
            _privCommandID = _target.CommandId;
            _neadPositionSync = true;
            _neadIdSync = true;

            // Each call adds one more subscription. Every subscription sets the same two flags, so
            // a player who joins receives the team and position on the next send.
            NetServices.Instance.OnPlayerConnect += () => { this._neadIdSync = true; this._neadPositionSync = true; };
        }

        public void SysReinit(bool isController)
        {
            enabled = isController;

            // A non-controller that still owns the view hands ownership to the first of the other
            // players.
            if (!isController && PhotonView.isOwnerActive)
            {
                PhotonView.TransferOwnership(PhotonNetwork.otherPlayers[0]);
            }
        }
    }
}
