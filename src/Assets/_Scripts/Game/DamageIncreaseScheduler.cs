/*
 * Raises unit damage in stages over time. Each stage waits its TimeSpan after the previous one,
 * then tops up every existing non-building object so its bonus matches the stage's AttackCoef. It
 * also swaps in a single spawn handler that gives newly spawned objects that stage's full
 * AttackCoef.
 */
using System;
using System.Collections;
using Assets._Scripts.Game.GamePlayer;
using UnityEngine;

namespace Assets._Scripts.Game
{
    public class DamageIncreaseScheduler : MonoBehaviour
    {
        public TimespanBuff[] TimespanBuffs;

        private Action<GameObject> _buff;

        public IEnumerator Start()
        {
            for (var i=0;i<TimespanBuffs.Length;i++)
            {
                yield return new WaitForSeconds(TimespanBuffs[i].TimeSpan);
                foreach (var o in NetServices.Instance.AllObjects)
                {
                    // Existing objects already hold the previous stage's bonus, so they get only
                    // the difference; coefficients 0.2 then 0.5 add 0.2 then 0.3.
                    var scale = i > 0
                        ? TimespanBuffs[i].AttackCoef - TimespanBuffs[i - 1].AttackCoef
                        : TimespanBuffs[i].AttackCoef;
                    AddAttack(o, scale);
                }
                if (_buff != null)
                {
                    NetServices.Instance.OnSpavnObject -= _buff;
                }
                // The copy is needed because the lambda would otherwise capture the shared loop
                // variable and read i after it has moved on.
                var index = i;
                _buff = obj => AddAttack(obj, TimespanBuffs[index].AttackCoef);
                NetServices.Instance.OnSpavnObject += _buff;
            }
        }
        private void AddAttack(GameObject obj,float scale)
        {
            var stat = obj.GetComponent<ObjectStats>();
            if (stat == null || stat.IsBuilding)
                return;
            stat.MinDamage += stat.minDamage*scale;
            stat.MaxDamage += stat.maxDamage* scale;
        }
        
        [Serializable]
        public class TimespanBuff
        {
            public float TimeSpan;
            public float AttackCoef;
        }
    }
}
