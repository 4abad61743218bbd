/*
 * Pre-creates effects at an off-screen hold place and hands them out by id, in two kinds. Effect
 * objects are removed from their list when taken and must be given back through ReturnObject; an
 * empty list makes a new instance from the first prefab with that id. Particle systems stay in
 * their list and are handed out when not playing, and none is created when all are busy.
 */
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.GamePlayer.Effects;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#pragma warning disable 618

namespace Assets._Scripts.Game
{
    internal class EffectPool : MonoBehaviour, IInitializable
    {
        public static EffectPool Instance;

        public IdEffect[] Prefabs;

        public IdLocalEffect[] localPoolEffects;

        /// <summary>
        /// Only ids that got at least one instance in Init have a list. For any other id
        /// GetFreeObject returns null, and ReturnObject needs such a list to exist.
        /// </summary>
        private readonly Dictionary<ObjectEffect, List<Effect>> _pool =
            new Dictionary<ObjectEffect, List<Effect>>();

        private readonly Dictionary<LocalEffect, List<ParticleSystem>> localtPool =
           new Dictionary<LocalEffect, List<ParticleSystem>>();

        private readonly Vector3 _holdPlace = new Vector3(-100, 120);

        public void Init()
        {
            Instance = this;

            for (int i = 0; i < Prefabs.Length; i++)
            {
                for (int count = 0; count < Prefabs[i].StartCount; count++)
                {
                    // Entries without a prefab are skipped, and duplicate ids share one list.
                    if (Prefabs[i].Effect == null) continue;
                    AddObject(Prefabs[i].Id, Instantiate(Prefabs[i].Effect, _holdPlace, Prefabs[i].Effect.transform.rotation));
                }
            }

            for (int i = 0; i < localPoolEffects.Length; i++)
            {
                for (int count = 0; count < localPoolEffects[i].StartCount; count++)
                {
                    if (localPoolEffects[i].ps_effect == null) continue;
                    if (!localtPool.ContainsKey(localPoolEffects[i].id_effect))
                    {
                        localtPool.Add(localPoolEffects[i].id_effect, new List<ParticleSystem>());
                    }
                    localtPool[localPoolEffects[i].id_effect].Add(Instantiate(localPoolEffects[i].ps_effect, _holdPlace, localPoolEffects[i].ps_effect.transform.rotation));
                }
            }
        }

   
        private void AddObject(ObjectEffect id,Effect @object)
        {
            if (!_pool.ContainsKey(id))
                _pool[id] = new List<Effect>();
            _pool[id].Add(@object);
        }

        public Effect GetFreeObject(ObjectEffect id)
        {
            if(!_pool.ContainsKey(id))
            {
                print("No effect hendler " + id);
                return null;
            }
            if (_pool[id].Count == 0)
            {
                // A new instance made here is not tracked until it comes back through
                // ReturnObject.
                return Instantiate(Prefabs.First(e=>e.Id==id).Effect,_holdPlace, Quaternion.identity);
            }
            var result = _pool[id][0];
            _pool[id].RemoveAt(0);
            return result;
        }


        public ParticleSystem GetLocalFreeEffect(LocalEffect id)
        {
            if (!localtPool.ContainsKey(id))
            {
                print("No local effect hendler " + id);
                return null;
            }
            if (localtPool[id].Count == 0)
            {
                return null;
            }
            // Returns the first system that is not alive, so an effect is reused once it has
            // finished playing; returns null when all are busy.
            foreach (var item in localtPool[id])
            {
                if (!item.IsAlive())
                    return item;
            }
            return null;
        }

        public void ReturnObject(ObjectEffect id,Effect @object)
        {
            // Parks the effect back in its list, stopped and moved to the hold place.
            _pool[id].Add(@object);
            @object.Stop();
            @object.transform.position = _holdPlace;
        }

        [System.Serializable]
        public class IdEffect
        {
            public ObjectEffect Id;
            public Effect Effect;
            public int StartCount = 3;
        }

        [System.Serializable]
        public class IdLocalEffect
        {
            public LocalEffect id_effect;
            public ParticleSystem ps_effect;
            public int StartCount = 3;
        }
    }
}

#pragma warning restore 618
