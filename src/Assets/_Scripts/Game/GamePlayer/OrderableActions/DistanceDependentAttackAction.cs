/*
 * Ranged attack whose hit is a pooled shell fired at the frozen target, with damage applied when
 * the shell arrives. Buildings take damage from a separate range, minBuildingDamage to
 * maxBuildingDamage. As in the melee attack, only the main player fires and applies damage, and
 * every peer plays the sound.
 */
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.AudioControl;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using System;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions {
    [AddComponentMenu("PlayerObject/DistanceDependentAttack")]
    class DistanceDependentAttackAction : RangedAttackAction {
        public float minBuildingDamage;
        public float maxBuildingDamage;

        public override void OnAttack() {
            Animator.SetBool(AttackAnimName, false);
            if (TargetSystem.FrozenTarget != null && TargetSystem.FrozenTarget.Hp > 0) {
                AudioPlayer.Instance.PlayOnObject(transform, AudioTag);
            }
            if (!NetServices.Instance.IsMainPlayer) {
                return;
            }
            if (TargetSystem.FrozenTarget == null) {
                return;
            }
            if (TargetSystem.FrozenTarget.Hp > 0f) {
                var shell = GetFreeObject();
                // The shell starts at ShelStart if one is set, otherwise at the unit's own
                // position, plus ShelOffset in both cases.
                if (ShelStart == null) {
                    shell.transform.position = transform.position + ShelOffset;
                }
                else {
                    shell.transform.position = ShelStart.position + ShelOffset;
                }

                shell.transform.rotation = transform.rotation;
                // The target is captured here, so the shell damages the unit it was fired at. If
                // FrozenTarget is cleared before arrival, the shell is returned with no damage.
                var target = TargetSystem.FrozenTarget;
                shell.Move(target, () => {
                    if(TargetSystem.FrozenTarget == null) {
                        ReturnObject(shell);
                        return;
                    }
                    AttackData.Attack = (target.IsBuilding) ? UnityEngine.Random.Range(minBuildingDamage, maxBuildingDamage) : UnityEngine.Random.Range(minDamage, maxDamage);
                    MergeAttack.SetDamage(AttackData, target.DefendData);
                    // FrozenTarget is cleared only if it is still the unit this shell killed.
                    if(target.Hp <= 0f && target == TargetSystem.FrozenTarget) {
                        TargetSystem.FrozenTarget = null;
                    }
                    ReturnObject(shell);
                });
            }
        }
    }
}
