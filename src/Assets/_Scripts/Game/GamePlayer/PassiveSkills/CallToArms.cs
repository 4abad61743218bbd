/*
 * Listens to every object spawned through NetServices. While active, each spawned unit of its own
 * team that is not a hero, building or clone has a Percent chance to receive the skill. After
 * ActivateTime, another copy of that unit is requested from NetServices. The team id follows
 * CommandChange. _isActive starts false, so nothing happens until ResetComponent turns it on, and
 * Stop turns it off.
 */
using System;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets._Scripts.Game.GamePlayer.PassiveSkills
{
    [RequireComponent(typeof(Timer))]
    class CallToArms : Skill, IPlayerComponent
    {
        bool _isActive;
        private Timer _timer;
        private byte _commandId;
        [Range(0, 100)]
        public float Percent = 24;

        public void OnSpavnObject(GameObject unit)
        {
            // Percent 24 becomes 0.24. Any roll above that skips, so about 24 of every 100
            // eligible spawns trigger.
            if (!_isActive || Random.value > Percent / 100) return;
            var target = unit.GetComponent<Target>();
            // Only units of this skill's current command id qualify.
            if (target == null || target.isClone_forFixBug || target.CommandId != _commandId) return;
            var stats = unit.GetComponent<ObjectStats>();
            if (stats == null || stats.IsHero || stats.IsBuilding) return;

            Activate();
            MergeAttack.SetSkillDamage(AttackData, target.DefendData, this);
            // The timer callback reads the unit's transform when it fires, so the copy appears
            // where the unit stands at that moment, not where it spawned.
            _timer.AddTimeEvent(ActivateTime, () =>
            {
                // Strips the "(Clone)" suffix that Unity adds to instantiated names, so the
                // request uses the bare object name.
                NetServices.Instance.GetFreeObject(unit.name.Replace("(Clone)", string.Empty), target.CommandId, unit.transform.position, unit.transform.rotation);
            }, true);
        }

        public void Stop()
        {
            _isActive = false;
        }

        #region IPlayerComponent Interface
        public void ResetComponent()
        {
            _isActive = true;
        }

        public void SysReinit(bool isController)
        {

        }

        public override void Init()
        {
            base.Init();
            _timer = GetComponent<Timer>();
            _commandId = AttackData.Target.CommandId;
            // Keeps _commandId in step when the owner switches team.
            AttackData.Target.CommandChange += id => _commandId = id;
            NetServices.Instance.OnSpavnObject += OnSpavnObject;
        }

        #endregion

        public override void ScaleStats(float coef)
        {

        }

        public override ObjectEffect Effect { get { return ObjectEffect.CallToArms; } }
        public override void Activate()
        {
            PassiveAcrivate();
        }
    }
}
