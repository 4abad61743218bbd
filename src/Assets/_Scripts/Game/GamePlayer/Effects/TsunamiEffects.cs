/*
 * Moves a wave in a straight line from StartPoint toward TargetPoint at Speed units per second and
 * damages each listed enemy once the wave has passed it. While it runs it also listens for spawned
 * objects and adds new targets that are neither buildings nor flyers and whose command differs
 * from that of tsunami.AttackData.Target. The loop runs until IsRegistrate is cleared, then the
 * listener is removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.Effects
{
    [AddComponentMenu("Effect/TsunamiEffects")]
    class TsunamiEffects: ParticleEffect
    {

        public float Speed;
        public Vector3 StartPoint;
        public Vector3 TargetPoint;
        public List<Target> Enemys;
        public ISkill Skill;

        protected override IEnumerator _Registrate(Transform target, Vector3 offset)
        {
            transform.position = StartPoint;
            transform.LookAt(TargetPoint);
            Vector3 dir = TargetPoint - StartPoint;
            dir.Normalize();
            // Skill must hold a Tsunami, otherwise this cast throws before the loop starts.
            OrderableActions.Naga.Tsunami tsunami = (OrderableActions.Naga.Tsunami) Skill;
            Action<GameObject> onAdd = (o) =>
            {
                Target enemy = o.GetComponent<Target>();
                if(!enemy)return;
                if (enemy.IsBuilding || enemy.IsFly || enemy.CommandId == tsunami.AttackData.Target.CommandId) return;
                Enemys.Add(enemy);

            };
            NetServices.Instance.OnSpavnObject += onAdd;
            // The target argument plays no part here; only clearing IsRegistrate, as Stop does,
            // ends the wave.
            while (IsRegistrate)
            {
                transform.position += dir * Time.deltaTime * Speed;
                for (int i = 0; i < Enemys.Count; i++)
                {
                    // An enemy killed meanwhile is dropped unhit.
                    if (!Enemys[i] || Enemys[i].Hp <= 0) { Enemys.RemoveAt(i); i--; continue; }
                    Vector3 toEnemy = Enemys[i].transform.position - transform.position;
                    toEnemy.Normalize();
                    // An enemy is skipped while it still lies ahead along the direction of travel. It
                    // is hit once the wave has passed it.
                    if (Vector3.Dot(toEnemy, dir) > 0) continue;
                    // The Tsunami's Damage goes through GetDamage with the skill's attack type and
                    // parameters, so defender passives and defence apply; the enemy is then
                    // removed, so each one is hit at most once.
                    Enemys[i].Hp -= MergeAttack.GetDamage(tsunami.Damage, Skill.AttackType, Skill.Parametrs, Enemys[i].DefendData, tsunami.AttackData );
                    Enemys.RemoveAt(i);
                    i--;
                }
                yield return null;
            }
            NetServices.Instance.OnSpavnObject -= onAdd;
        }
    }
}
