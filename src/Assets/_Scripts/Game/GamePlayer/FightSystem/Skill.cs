/*
 * Base MonoBehaviour for unit skills, exposing timing, attack type and parameters through ISkill.
 * Init fills the cached fields: it takes the Animator and EffectController, registers the skill
 * with the controller under its Effect, and builds AttackData from components on the same object.
 * Subclasses supply Activate, ScaleStats and Effect, and they can override the start, time and end
 * hooks, which do nothing here. ActiveActivate plays the skill's sound and sets an animator bool,
 * while PassiveAcrivate only plays the sound.
 */
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.AudioControl;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.FightSystem
{
    public abstract class Skill : MonoBehaviour, ISkill
    {
        public abstract ObjectEffect Effect { get; }

        public abstract void Activate();
        public abstract void ScaleStats(float coef);
        /// <summary>
        /// This is compared with a squared distance, so 40 * 10 = 400 gives a radius of 20 units.
        /// </summary>
        private const int BattleRadius = 40 * 10;

        public float activateTime = 1;
        public float duration;
        public float rollbackTime;
        public bool useInBattleArea = true;
        public AttackParametr[] attackParametrs;
        public AttackType attackType = AttackType.Spells;
        public string audioTag;
        public string ActivationAnimationKey = "Attack";

        protected Animator Animator;
        protected EffectController EffectController;
        public AttackData AttackData;

        public bool IsInBattleArea
        {
            get
            {
                if (!useInBattleArea)
                {
                    return true;
                }
                // With no attack data or no current target the skill counts as out of range,
                // unless useInBattleArea is off.
                if (AttackData == null || AttackData.TargetSystem == null || AttackData.TargetSystem.Target == null)
                {
                    return false;
                }
                return (transform.position - AttackData.TargetSystem.Target.position).sqrMagnitude < BattleRadius;
            }
        }

        public string AudioTag
        {
            get { return audioTag; }
        }

        public float ActivateTime
        {
            get { return activateTime; }
        }

        public float Duration
        {
            get { return duration; }
        }

        public float RollbackTime
        {
            get { return rollbackTime; }
        }

        /// <summary>
        /// A positive duration marks an effect that lasts over time; zero or a negative value means
        /// an instant effect.
        /// </summary>
        public bool IsTimeEffect
        {
            get { return duration>0; }
        }

        public AttackType AttackType
        {
            get { return attackType; }
        }

        public AttackParametr[] Parametrs
        {
            get { return attackParametrs; }
        }

        public virtual void StartEffectUser(ObjectData user, ObjectData target)
        {
        }

        public virtual void TimeEffectUser(ObjectData user, ObjectData target)
        {
        }

        public virtual void EndEffectUser(ObjectData user, ObjectData target)
        {
        }

        public virtual void StartEffectTarget(ObjectData user, ObjectData target)
        {
        }

        public virtual void TimeEffectTarget(ObjectData user, ObjectData target)
        {
        }

        public virtual void EndEffectTarget(ObjectData user, ObjectData target)
        {
        }
        
        protected void PassiveAcrivate()
        {
            AudioPlayer.Instance.PlayOnObject(transform,AudioTag);
        }

        protected  void ActiveActivate()
        {
            AudioPlayer.Instance.PlayOnObject(transform, AudioTag);
            // An empty key or a missing Animator still plays the sound but starts no animation.
            if (string.IsNullOrEmpty(ActivationAnimationKey))
            {
                return;
            }
            if (Animator)
            {
                Animator.SetBool(ActivationAnimationKey, true);
            }
        }

        public virtual void Init()
        {
            Animator = GetComponent<Animator>();
            EffectController = GetComponent<EffectController>();
            // Registration is skipped when the object has no EffectController, and AttackData then
            // holds that null reference.
            if (EffectController)
            {
                EffectController.SkillReg(this, Effect);
            }
            AttackData=new AttackData();
            AttackData.Target = GetComponent<Target>();
            AttackData.TargetSystem = GetComponent<TargetSystem>();
            AttackData.EffectController = EffectController;
            // These values are read through the properties, so AttackData holds the same parameter
            // array as the skill.
            AttackData.AttackType = AttackType;
            AttackData.Parametrs = Parametrs;
            AttackData.Stats = GetComponent<ObjectStats>();
            AttackData.Skills = null;
        }
    }
}
