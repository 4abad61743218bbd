/*
 * Writes a unit's velocity, team, health, periodic position, attack state and stat entries into a
 * buffer, and decodes the same blocks on the receiving side. Each block is a key byte followed by
 * its payload. SendData writes velocity, team and health only when they differ from the last
 * values sent, position every sixth call, and all stat entries on every call. GetData turns the
 * blocks into calls on the StateActions handlers, deriving speed, facing, death transitions and
 * random animation variants from the raw values. Init must run before SendData because it looks up
 * the move, attack, target and target-system components.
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

    [AddComponentMenu("PlayerObject/Sync/BasicObjectSync")]

    class BasicObjectSync : PlayerDataHandler, IPlayerComponent
    {
        private HexMoveAction _move;
        private AttackAction _attack;

        /// <summary>
        /// The fixed blocks total 37 bytes: header 5, velocity 9, team 2, health 5, position 9,
        /// target 5 and attack flag 2. The stat entries are written after these, two bytes each,
        /// and SendData grows the buffer to hold them.
        /// </summary>
        private const int MaxByfferSize = 37;

        /// <summary>
        /// This counts calls since the last position block. It starts at a random 0–5 so that
        /// different units send their positions on different calls.
        /// </summary>
        private int _syncCount;

        private int _privTargetId = -1;

        /// <summary>
        /// This holds the last death state so that IsDeath is raised once per change, not on every
        /// health block.
        /// </summary>
        private bool _isDeath = false;

        private Vector3 _privVelocity;
        
        private float _privHp;

        private float _speed;

        private int _privCommandID = -1;

        private bool _privIsAttack = false;

        private TargetSystem _targetSystem;

        private Target _target;

        private byte[] _buffer = new byte[MaxByfferSize];

        public override byte[] Buffer
        {
            get
            {
                return _buffer;
            }
        }

        public override void Init()
        {
            base.Init();
            EffectController = GetComponent<EffectController>();
            _attack = GetComponent<AttackAction>();
            _target = GetComponent<Target>();
            // The int overload of Random.Range excludes its upper bound, so this gives 0 to 5.
            _syncCount = UnityEngine.Random.Range(0, 6);
            _targetSystem = GetComponent<TargetSystem>();
            _move = GetComponent<HexMoveAction>();
        }

        private void InvokeData(ObjectStateId state, params object[] objects)
        {
            if (StateActions.ContainsKey(state))
            {
                StateActions[state].DynamicInvoke(objects);
            }
        }

        public override void GetData(byte[] data, int offset)
        {
            while (offset < data.Length)
            {
                ObjectStateId key;
                DeserealizeBlock(out key, data,  ref offset);

                switch (key)
                {
                    case ObjectStateId.Id:
                        return;
                    case ObjectStateId.Velocity:
                        float x;
                        float z;
                        DeserealizeBlock(out x, data, ref offset);
                        DeserealizeBlock(out z, data, ref offset);
                        InvokeData(key, x, z);
                        // Speed is the length of the velocity. For example, x 3 and z 4 give a
                        // speed of 5.
                        InvokeData(ObjectStateId.Speed, Mathf.Sqrt(x * x + z * z));
                        // Rotation is updated for any non-zero velocity, along one axis too. A
                        // unit standing still keeps its facing.
                        if (x != 0 || z != 0)
                        {
                            InvokeData(ObjectStateId.Rotation, Quaternion.LookRotation(new Vector3(x, 0, z)));
                        }
                        break;
                    case ObjectStateId.CommandId:
                        byte newCommandId;
                        DeserealizeBlock(out newCommandId, data, ref offset);
                        InvokeData(key, newCommandId);
                        break;
                    case ObjectStateId.Hp:
                        float hp;
                        DeserealizeBlock(out hp, data, ref offset);

                        InvokeData(key, hp);

                        // On the change to dead, the unit stops, IsDeath true is raised, and
                        // DeathType is picked at random as 0 or 1.
                        if (hp <= 0 && !_isDeath)
                        {
                            _isDeath = true;
                            InvokeData(ObjectStateId.Speed, 0);
                            InvokeData(ObjectStateId.IsDeath, _isDeath);
                            InvokeData(ObjectStateId.DeathType, Random.Range(0, 2));
                        }

                        // A positive health value after death counts as a revival and raises
                        // IsDeath false.
                        if (hp > 0 && _isDeath)
                        {
                            _isDeath = false;
                            InvokeData(ObjectStateId.IsDeath, _isDeath);
                        }
                        break;
                    case ObjectStateId.Position:
                        float positionX;
                        float positionZ;
                        DeserealizeBlock(out positionX, data, ref offset);
                        DeserealizeBlock(out positionZ, data, ref offset);
                        InvokeData(key, positionX, positionZ);
                        break;
                    case ObjectStateId.TargetId:
                        int attackTargetId;
                        DeserealizeBlock(out attackTargetId, data, ref offset);
                        InvokeData(key, attackTargetId);
                        break;
                    case ObjectStateId.IsAttack:
                        byte effectCount;
                        bool isAttack;
                        DeserealizeBlock(out isAttack, data, ref offset);
                        // Starting an attack sets speed to 0. AttackType is re-rolled as 0 or 1 on
                        // every IsAttack block, whether the attack starts or stops.
                        if (isAttack)
                        {
                            InvokeData(ObjectStateId.Speed, 0);
                        }
                        InvokeData(key, isAttack);
                        InvokeData(ObjectStateId.AttackType, Random.Range(0, 2));
                        break;

                    // Effects ids go to SyncEffectTarget only. UseEffects ids go to SyncEffectUser
                    // and also to the registered handler.
                    case ObjectStateId.Effects:
                        if (EffectController == null)
                        {
                            break;
                        }
                        DeserealizeBlock(out effectCount, data, ref offset);
                        for (int i = 0; i < effectCount; i++)
                        {
                            DeserealizeBlock(out byte effectId, data, ref offset);
                            EffectController.SyncEffectTarget((ObjectEffect)effectId);
                        }
                        break;
                    case ObjectStateId.UseEffects:
                        DeserealizeBlock(out effectCount, data, ref offset);
                        for (int i = 0; i < effectCount; i++)
                        {
                            DeserealizeBlock(out byte effectId, data, ref offset);
                            EffectController.SyncEffectUser((ObjectEffect)effectId);
                            InvokeData(key, (ObjectEffect)effectId);
                        }
                        break;
                }
            }
        }

        public override int SendData()
        {
            int offset = 0;
            // The buffer only grows. For example, 3 stat entries need 37 + 6 = 43 bytes, and a
            // larger buffer is kept as it is.
            if (_buffer.Length < MaxByfferSize + Stats.Count * 2) _buffer = new byte[MaxByfferSize + Stats.Count * 2];

            Serialize((byte)ObjectStateId.Id, Buffer, ref offset);
            Serialize(PhotonView.viewID, Buffer, ref offset);

            if (_move)
            {
                // A squared-length threshold of 0.0001 means velocity is sent once it has moved by
                // more than 0.01 units.
                if ((_move.Velocity - _privVelocity).sqrMagnitude > 0.0001f)
                {
                    _privVelocity = _move.Velocity;
                    Serialize((byte)(ObjectStateId.Velocity), Buffer, ref offset);
                    Serialize(_privVelocity.x, Buffer, ref offset);
                    Serialize(_privVelocity.z, Buffer, ref offset);
                }
            }

            if (_privCommandID != _target.CommandId)
            {
                _privCommandID = _target.CommandId;
                Serialize((byte)(ObjectStateId.CommandId), Buffer, ref offset);
                Serialize(_target.CommandId, Buffer, ref offset);
            }

            // Health changes of up to 0.01 are not sent.
            if (Math.Abs(_privHp - _target.Hp) > 0.01f)
            {
                _privHp = _target.Hp;
                Serialize((byte)(ObjectStateId.Hp), Buffer, ref offset);
                Serialize(_privHp, Buffer, ref offset);
            }

            _syncCount++;

            // Position goes out on every sixth call, whatever has changed, so receivers correct
            // drift from velocity alone.
            if (_syncCount == 6)
            {
                _syncCount = 0;
                Serialize((byte)(ObjectStateId.Position), Buffer, ref offset);
                Serialize(transform.position.x, Buffer, ref offset);
                Serialize(transform.position.z, Buffer, ref offset);
            }

            // When the attack flag changes to true, any new target id is written before IsAttack.
            // GetData handles blocks in order, so the receiver knows the target before the attack
            // starts.
            if (_attack && _privIsAttack != _attack.IsContinuous)
            {
                _privIsAttack = _attack.IsContinuous;
                if (_targetSystem && _privIsAttack && _privTargetId != _targetSystem.Target.GetComponent<PlayerDataHandler>().PhotonView.viewID)
                {
                    _privTargetId = _targetSystem.Target.GetComponent<PlayerDataHandler>().PhotonView.viewID;
                    Serialize((byte)(ObjectStateId.TargetId), Buffer, ref offset);
                    Serialize(_privTargetId, Buffer, ref offset);
                }

                Serialize((byte)(ObjectStateId.IsAttack), Buffer, ref offset);
                Serialize(_privIsAttack, Buffer, ref offset);
            }
            // During a continuous attack, a change of target sends only the new TargetId, without
            // another IsAttack block.
            if (_targetSystem && _attack && _attack.IsContinuous && _privTargetId != _targetSystem.Target.GetComponent<PlayerDataHandler>().PhotonView.viewID)
            {
                _privTargetId = _targetSystem.Target.GetComponent<PlayerDataHandler>().PhotonView.viewID;
                Serialize((byte)(ObjectStateId.TargetId), Buffer, ref offset);
                Serialize(_privTargetId, Buffer, ref offset);
            }

            for (int i = 0; i < Stats.Count; i++)
            {
                Serialize((byte)(Stats[i].Key), Buffer, ref offset);
                Serialize(Stats[i].Value, Buffer, ref offset);
            }

            // Stat entries are written on every call, so this header-only case is reached only
            // when Stats is empty.
            if (offset == 5)
            {
                if (EffectController != null)
                {
                    if (EffectController.TargetEffectsBuffer.Count > 0 || EffectController.UsedEffectsBuffer.Count > 0)
                    {
                        return offset;
                    }
                }

                return 0;
            }

            return offset;
        }

        public void Stop()
        {
            enabled = false;
        }

        public void ResetComponent()
        {
            // Reset only turns sending back on. The last-sent values are kept.
            enabled = true;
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
