/*
 * Base for the per-object network data handler. Derived classes fill and read a byte Buffer
 * through SendData and GetData, and other components subscribe to state ids through
 * RegistrateEvent. The static Serialize and DeserealizeBlock pairs write and read values at an
 * offset passed by ref, each advancing it past its value, so reads must follow the exact order and
 * types of the writes. Init registers the handler with NetServices.
 */
using System.Collections.Generic;
using Assets._Scripts.All.Abstract.Interfaces;
using UnityEngine;
using System;

namespace Assets._Scripts.Game.GamePlayer.Sync
{
    [AddComponentMenu("PlayerObject/Sync/PlayerDataHandler")]
    public abstract class PlayerDataHandler : MonoBehaviour, IInitializable
    {
        public abstract int SendData();

        public abstract byte[] Buffer { get; }

        public abstract void GetData(byte[] data, int offset);

        [HideInInspector]
        public EffectController EffectController;

        public static float Timespan = 0;

        public PhotonView PhotonView;

        /// <summary>
        /// Delegates are stored untyped, so whoever invokes one must supply arguments matching the
        /// registered signature, such as two floats for Velocity.
        /// </summary>
        protected Dictionary<ObjectStateId, System.Delegate> StateActions = new Dictionary<ObjectStateId, System.Delegate>();
        protected List<KeyValuePair<ObjectStateId, bool>> Stats = new List<KeyValuePair<ObjectStateId, bool>>();
        protected List<ObjectStateId> Trigers = new List<ObjectStateId>();

        public void RegistrateState(ObjectStateId state, bool value)
        {
            Stats.Add(new KeyValuePair<ObjectStateId, bool>(state, value));
        }

        public void RegistrateTriger(ObjectStateId state)
        {
            Trigers.Add(state);
        }

        /// <summary>
        /// Several components may subscribe to one state; IsDeath, for example, is taken by both
        /// ObjectMoveSync and ObjectTimerSwitch. Delegate.Combine chains them and throws unless all
        /// handlers for a state share one delegate type.
        /// </summary>
        public void RegistrateEvent(ObjectStateId state, System.Delegate onUpdate)
        {
            if (StateActions.ContainsKey(state))
                StateActions[state] = Delegate.Combine(StateActions[state],onUpdate);
            else
                StateActions[state] = onUpdate;

        }

        public static void Serialize(bool value, byte[] byffer, ref int offset)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, byffer, offset, 1);
            offset++;
        }

        public static void Serialize(byte value, byte[] byffer, ref int offset)
        {
            // Only the first byte of the short is copied; on little-endian hardware that is the
            // value itself, taking one byte like the bool overload.
            Array.Copy(BitConverter.GetBytes((short)value), 0, byffer, offset, 1);
            offset++;
        }

        public static void Serialize(int value, byte[] byffer, ref int offset)
        {
            ExitGames.Client.Photon.Protocol.Serialize(value, byffer, ref offset);
        }

        public static void Serialize(float value, byte[] byffer, ref int offset)
        {
            ExitGames.Client.Photon.Protocol.Serialize(value, byffer, ref offset);
        }

        public static void DeserealizeBlock(out bool value, byte[] buffer, ref int offset)
        {
            value = BitConverter.ToBoolean(buffer, offset);
            offset++;
        }

        public static void DeserealizeBlock(out byte value, byte[] buffer, ref int offset)
        {
            value = buffer[offset];
            offset++;
        }

        public static void DeserealizeBlock(out int value, byte[] buffer, ref int offset)
        {
            ExitGames.Client.Photon.Protocol.Deserialize(out value, buffer, ref offset);
        }

        public static void DeserealizeBlock(out float value, byte[] buffer, ref int offset)
        {
            ExitGames.Client.Photon.Protocol.Deserialize(out value, buffer, ref offset);
        }

        public static void DeserealizeBlock(out ObjectStateId stateId, byte[] buffer, ref int offset)
        {
            // State ids travel as a single byte, so only ObjectStateId values up to 255
            // round-trip.
            stateId = (ObjectStateId)buffer[offset];
            offset++;
        }

        public virtual void Init()
        {
            NetServices.Instance.RegistratePlayObject(this);
        }
    }
}
