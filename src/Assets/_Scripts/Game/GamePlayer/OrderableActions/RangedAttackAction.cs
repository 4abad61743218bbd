/*
 * Fires a pooled projectile at the frozen target when an attack resolves, and deals damage only
 * when the projectile reports that it has arrived. The sound plays on every client that has a live
 * target, but only the main player launches shells and rolls damage. Init fills a private free
 * list with one shell made from a prefab loaded by name from Resources, and GetFreeObject grows
 * that list when it runs dry. Each shell is handed ReturnObject, so it can park itself and rejoin
 * the list.
 */
using System;
using System.Collections.Generic;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.AudioControl;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions
{
    [AddComponentMenu("PlayerObject/RangedAttack")]
    class RangedAttackAction : AttackAction, IObjectsPooller<Shell>
    {
        public string ShelPrefabName;
        public Transform ShelStart;
        public Vector3 ShelOffset;

        /// <summary>
        /// Loaded in Init. GetFreeObject instantiates from it whenever no shell is free, so Init
        /// must run before the first attack.
        /// </summary>
        Shell _shellPrefab;
        /// <summary>
        /// Holds only free shells. A shell leaves the list while it is in flight and comes back
        /// through ReturnObject.
        /// </summary>
        List<Shell> _shells = new List<Shell>();

        /// <summary>
        /// The position where idle shells are parked.
        /// </summary>
        private Vector3 _holdPlace = new Vector3(300, 300, 300);

        public override void OnAttack()
        {
            if (Animator != null)
            {
                Animator.SetBool(AttackAnimName, false);
            }
            if (TargetSystem.FrozenTarget != null && TargetSystem.FrozenTarget.Hp > 0) AudioPlayer.Instance.PlayOnObject(transform, AudioTag);

            // Non-main players stop here after the sound. Only the main player launches the shell
            // and rolls damage.
            if (!NetServices.Instance.IsMainPlayer || TargetSystem.FrozenTarget == null) return;
            if (TargetSystem.FrozenTarget.Hp <= 0) return;
            var shell = GetFreeObject();
            shell.Stop();
            // The launch point is ShelStart when it is set, otherwise this object's position.
            // ShelOffset is added in world space and is not rotated.
            if (ShelStart == null) shell.transform.position = transform.position + ShelOffset;
            else shell.transform.position = ShelStart.position + ShelOffset;
            shell.transform.rotation = transform.rotation;

            // Damage is rolled on impact, not at launch, so the target may have died or been
            // cleared by then. It lands on the unit the shell was fired at.
            var target = TargetSystem.FrozenTarget;
            // The callback runs on arrival. It returns early if the frozen target was cleared in
            // the meantime. It clears FrozenTarget only when the struck unit died and is still the
            // selected one, so a target chosen during the flight stays selected.
            shell.Move(target, () =>
            {
                if (TargetSystem.FrozenTarget == null) return;
                // Damage is rolled fresh for each impact, between minDamage and maxDamage.
                AttackData.Attack = Random.Range(minDamage, maxDamage);
                MergeAttack.SetDamage(AttackData, target.DefendData);
                if (target.Hp <= 0 && target == TargetSystem.FrozenTarget) TargetSystem.FrozenTarget = null;
            });
        }

        #region IObjectPooler

        public List<Shell> AllObjects { get; set; }
        public List<Shell> NotInUseObjects { get; set; }
        /// <summary>
        /// Registers a shell with the pool: parks it and sets ReturnObject as its return callback.
        /// </summary>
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

        /// <summary>
        /// Takes the shell at the front of the free list. When the list is empty, a new shell is
        /// created and registered first.
        /// </summary>
        public Shell GetFreeObject()
        {
            if (_shells.Count == 0) AddObject(Instantiate(_shellPrefab, _holdPlace, Quaternion.identity));
            var shell = _shells[0];
            _shells.RemoveAt(0);
            return shell;
        }

        /// <summary>
        /// Parks the shell and appends it to the back of the list, so free shells are reused oldest
        /// first.
        /// </summary>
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

            // Prewarms the pool with one shell.
            for (int i = 0; i < 1; i++)
            {
                AddObject(Instantiate(_shellPrefab, _holdPlace, Quaternion.identity));
            }
        }
    }
}
