/*
 * Plays a treant's death visuals once its own Hp is zero or below. IsCanInvoke is true only while
 * the unit is dead and the skill is not locked, and Action starts the death particles, clears the
 * body particles, locks itself and activates. ResetComponent unlocks it and restarts the body
 * particles, so the sequence can run again after the object is reused.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;
using System;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions.NatureSkills
{
    /// <summary>
    /// Способность Treant Death.
    /// </summary>
    [AddComponentMenu("PlayerObject/Nature/NL_TreantDeath")]
    public class NL_TreantDeath : Skill, IOrderableAction
    {
        public ParticleSystem death_effect;
        public ParticleSystem ps_body_treant;

        public int order;
        public float Damage { get; set; }

        /// <summary>
        /// Set by Action and cleared only by ResetComponent; keeps the death sequence from
        /// repeating while the unit stays dead.
        /// </summary>
        private bool _isLock;

        #region implemented abstract members of Skill

        public override void Init()
        {
            base.Init();
        }

        public override void ScaleStats(float coef)
        {
        }

        #endregion

        #region IOrderableAction implementation

        public int Order
        {
            get { return order; }
            set { order = value; }
        }

        public bool IsCanInvoke
        {
            get { return !_isLock && AttackData.Target.Hp <= 0; }
            set { }
        }

        public bool IsContinuous
        {
            get;
            set;
        }

        public void Action()
        {
            death_effect.Play(true);
            // StopEmittingAndClear removes the body particles already emitted at once rather than
            // letting them fade out.
            ps_body_treant.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

            _isLock = true;
            Activate();
        }

        public void Stop()
        {
        }

        #endregion

        public override ObjectEffect Effect
        {
            get { return ObjectEffect.None; }
        }

        #region IPlayerComponent Members

        public void ResetComponent()
        {
            _isLock = false;
            ps_body_treant.Play(true);
        }

        public void SysReinit(bool isController)
        {
        }

        #endregion

        public override void Activate()
        {
            ActiveActivate();
        }

        public event Action<IOrderableAction> ComplateEvent;
    }
}
