/*
 * Works like the plain ranged attack, with a different order of checks. The main-player and
 * live-target checks run before the sound, so the sound plays only where a shell is actually
 * launched. Each launch also plays ps_emitEffect. Shells are pooled the same way: one is prewarmed
 * in Init, more are created on demand, and each is handed ReturnObject to park itself and rejoin
 * the free list.
 */
using System.Collections.Generic;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.AudioControl;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions
{
    class RangedAttackActionWithEmitEffect : AttackAction, IObjectsPooller<Shell>
    {
        /// <summary>
        /// Played on every launch without a null check, so it must be assigned.
        /// </summary>
        public ParticleSystem ps_emitEffect;
        public string ShelPrefabName;
        public Transform ShelStart;
        public Vector3 ShelOffset;

        Shell _shellPrefab;
        List<Shell> _shells = new List<Shell>();

        private Vector3 _holdPlace = new Vector3(300, 300, 300);

        public override void OnAttack()
        {
            if (Animator != null)
            {
                Animator.SetBool(AttackAnimName, false);
            }

            if (!NetServices.Instance.IsMainPlayer || TargetSystem.FrozenTarget == null) return;
            if (TargetSystem.FrozenTarget.Hp <= 0) return;

            // Both checks above have already passed, so this condition always holds and the sound
            // plays for every launched shell.
            if (TargetSystem.FrozenTarget != null && TargetSystem.FrozenTarget.Hp > 0) AudioPlayer.Instance.PlayOnObject(transform, AudioTag);

            var shell = GetFreeObject();
            // The launch point is ShelStart when it is set, otherwise this object's position,
            // shifted by ShelOffset in world space.
            if (ShelStart == null) shell.transform.position = transform.position + ShelOffset;
            else shell.transform.position = ShelStart.position + ShelOffset;
            shell.transform.rotation = transform.rotation;

            var target = TargetSystem.FrozenTarget;
            // The strike lands on the captured target. FrozenTarget is cleared only if that unit
            // died and is still the selected one.
            shell.Move(target, () =>
            {
                // Damage is rolled on impact, so the target may already be gone by the time the
                // shell lands. It lands on the unit the shell was fired at.
                if (TargetSystem.FrozenTarget == null) return;
                // Damage is rolled fresh for each impact, between minDamage and maxDamage.
                AttackData.Attack = Random.Range(minDamage, maxDamage);
                MergeAttack.SetDamage(AttackData, target.DefendData);
                if (target.Hp <= 0 && target == TargetSystem.FrozenTarget) TargetSystem.FrozenTarget = null;
            });
            // Play(true) also starts child particle systems. The effect fires at launch, not at
            // impact.
            ps_emitEffect.Play(true);
        }

        #region IObjectPooler

        public List<Shell> AllObjects { get; set; }
        public List<Shell> NotInUseObjects { get; set; }

        public void AddObject(Shell @object)
        {
            _shells.Add(@object);
            @object.transform.position = _holdPlace;
            @object.UseToReturn = ReturnObject;
        }

        public void RemoveObject(Shell @object)
        {
            _shells.Remove(@object);
            Destroy(@object);
        }

        public Shell GetFreeObject()
        {
            // If no shell is free, a new one is created and registered before the front entry is
            // taken.
            if (_shells.Count <= 0) AddObject(Instantiate(_shellPrefab, _holdPlace, Quaternion.identity));
            var shell = _shells[0];
            _shells.RemoveAt(0);
            return shell;
        }

        public void ReturnObject(Shell @object)
        {
            @object.transform.position = _holdPlace;
            _shells.Add(@object);
        }

        #endregion

        public override void Init()
        {
            base.Init();

            _shellPrefab = Resources.Load<Shell>(ShelPrefabName);

            for (int i = 0; i < 1; i++)
            {
                // Prewarms the pool with one shell.
                AddObject(Instantiate(_shellPrefab, _holdPlace, Quaternion.identity));
            }
        }
    }
}
