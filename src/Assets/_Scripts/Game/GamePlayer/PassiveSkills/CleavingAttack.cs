/*
 * A passive skill that, on each hit, splashes a share of the attack onto enemies in a
 * three-direction fan aimed along the attack. It looks up the attacker-to-defender hex difference
 * in PathNodesOffsets and uses the matching key to pick a fan from Offsets. It then queries
 * enemies within Radius along those directions. Each qualifying enemy other than the main target
 * loses Hp directly. modify is reset to 0, so the main hit is unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using Assets._Scripts.Game.HexPathfinding;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.PassiveSkills
{
    [AddComponentMenu("PlayerObject/Skills/CleavingAttack")]
    class CleavingAttack : Skill, IPassiveSkill, ISkill, IAudible, IDynamicStats
    {
        [Range(0, 100)]
        public float DamagePercent;
        /// <summary>
        /// A fixed ten-slot buffer for the area query. Only entries below the returned count are
        /// read.
        /// </summary>
        private readonly Target[] _targets = new Target[10];
        /// <summary>
        /// Each of six axis directions maps to three directions, with itself in the middle. For
        /// example, (1,0,0) maps to (0,0,1), (1,0,0) and (0,1,0).
        /// </summary>
        private static Dictionary<Vector3, Vector3[]> Offsets = new Dictionary<Vector3, Vector3[]>
        {
            {new Vector3(1, 0, 0),  new[]{new Vector3(0, 0, 1), new Vector3(1, 0, 0), new Vector3(0, 1, 0)}},
            {new Vector3(0, 1, 0),  new[]{new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, -1)}},
            {new Vector3(0, 0, 1),  new[]{new Vector3(0, -1, 0), new Vector3(0, 0, 1), new Vector3(1, 0, 0)}},
            {new Vector3(-1, 0, 0), new[]{new Vector3(0, 0, -1), new Vector3(-1, 0, 0), new Vector3(0, -1, 0)}},
            {new Vector3(0, -1, 0), new[]{new Vector3(-1, 0, 0), new Vector3(0, -1, 0), new Vector3(0, 0, 1)}},
            {new Vector3(0, 0, -1), new[]{new Vector3(0, 1, 0), new Vector3(0, 0, -1), new Vector3(-1, 0, 0)}},
        };
        public float Radius = 157;

        public bool IsRezist { get { return false; } }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs, AttackData attackData, DefendData defendData, float force, out float modify)
        {
            // The splash base is DamagePercent of the attack. A 50 percent share of a 200 attack
            // gives 100.
            modify = attackData.Attack * (DamagePercent / 100);

            Index indexOffset = defendData.Target.Hex.Index - attackData.Target.Hex.Index;

            Vector3 offsetKey;
            try
            {
                // When no PathNodesOffsets value equals the difference, First throws and the catch
                // returns false.
                offsetKey = attackData.Target.Hex.PathNodesOffsets.First(pair => pair.Value.Equals(indexOffset)).Key;

            }
            catch
            {
                return false;
            }

            var targetCount = attackData.TargetSystem.GetEnamyesInArea(attackData.Target.Hex.Index, Radius, Offsets[offsetKey], _targets);
            for (int i = 0; i < targetCount; i++)
            {
                // The main target is skipped because it takes the normal hit.
                if (_targets[i] == defendData.Target) continue;
                // A building in the cone is hit whenever it is alive; a unit only on a layer (air
                // or ground) the attacker can hit.
                if (_targets[i].IsBuilding)
                {
                    // A living building in the fan is always hit.
                    if (_targets[i].Hp <= 0) continue;
                }
                else
                {
                    if (_targets[i].Hp <= 0 || !(attackData.Stats.IsAirAttacker && _targets[i].DefendData.Stats.IsFly) && !(attackData.Stats.IsGroundAttacker && !_targets[i].DefendData.Stats.IsFly))
                        continue;
                }

                // Subtracted straight from Hp. The amount uses this skill's own AttackType and
                // Parametrs, together with the attacker's data.
                _targets[i].Hp -= MergeAttack.GetDamage(modify, AttackType, Parametrs, _targets[i].DefendData, attackData);
            }
            Activate();
            // Zeroed, so the main hit gets no bonus from the splash share.
            modify = 0;
            return true;
        }

        public override ObjectEffect Effect { get { return ObjectEffect.Cleaving; } }
        public override void Activate()
        {
            PassiveAcrivate();
        }

        public override void Init()
        {
            base.Init();
            // Divided in place by RangeKof, so this must run only once.
            Radius /= ObjectStats.RangeKof;
        }

        public override void ScaleStats(float coef)
        {

        }
    }
}
