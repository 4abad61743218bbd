/*
 * Base class for objects that can be targeted in combat, with TempTarget as a fixed,
 * non-attackable variant. Init needs ObjectStats and PlayerDataHandler on the same object. It
 * copies the flying and building flags, subscribes to Hp and CommandId state syncs, and gathers
 * the resisting passive skills. It then packs those skills, the stats, the target system and the
 * effect controller into DefendData, which MaxHp and the targeting code read. Storage for Hp,
 * Defence, DefType and CommandId is left to derived classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using Assets._Scripts.Game.GamePlayer.Sync;
using Assets._Scripts.Game.HexPathfinding;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer
{
    public abstract class Target : MonoBehaviour, ITarget, IInitializable, IPlayerComponent
    {
        public event Action<byte> CommandChange;
        public bool isClone_forFixBug = false;

        public bool IsFly;
        public bool isInitComplete = false;

        public DefendData DefendData { get; private set; }

        /// <summary>
        /// Backed by IsRegistaratedTarget; TargetSystem.Registration adds a target to its shared
        /// set only while this is true.
        /// </summary>
        public virtual bool IsAttackable
        {
            get { return IsRegistaratedTarget; }
            set { IsRegistaratedTarget = value; }
        }

        public bool IsBuilding { get; set; }
        public UserData.ColorType TalismanType { get; set; }
        public int unit_level_virtual { get; set; } = 0;


        public abstract float Hp { get; set; }

        /// <summary>
        /// Reads DefendData, so it is usable only after Init.
        /// </summary>
        public virtual float MaxHp
        {
            get { return DefendData.Stats.Hp; }
        }

        public abstract float Defence { get; set; }

        public abstract DefType DefType { get; set; }

        public abstract byte CommandId { get; set; }

        PathNode _node;

        public PathNode Hex
        {
            get
            {
                return _node;
            }

            set
            {
                _node = value;
            }
        }

        public Vector3 ObjectCenterOffset { get { return CenterOffset; } }

        public Vector3 CenterOffset = new Vector3(0, 1, 0);

        public List<Predicate<ITarget>> TargetingPredicates { get { return _targetingPredicates; } }

        /// <summary>
        /// Возвращает защиту в процентах (реально в процентах)
        /// </summary>
        /// <returns></returns>
        public float GetDefence()
        {
            // Converts raw defence to a rounded-up percent at 0.06 per point: defence 10 gives 0.6
            // / 1.6 = 0.375, so 37.5, returned as 38; defence 0 gives 0.
            return (float)Math.Ceiling(100 * (Defence * 0.06f) / (1 + Defence * 0.06f));
        }


        private List<Predicate<ITarget>> _targetingPredicates = new List<Predicate<ITarget>>(3);

        protected IPassiveSkill[] DefenceSkills;

        public bool IsRegistaratedTarget = true;

        public virtual void Init()
        {
            var playerDataHandler = GetComponent<PlayerDataHandler>();
            var stats = GetComponent<ObjectStats>();

            IsFly = stats.IsFly;

            IsBuilding = stats.isBuilding;

            isClone_forFixBug = false;

            // Регистрация событий состояний
            playerDataHandler.RegistrateEvent(ObjectStateId.Hp, new Action<float>(OnHpSync));
            playerDataHandler.RegistrateEvent(ObjectStateId.CommandId, new Action<byte>(OnCommandIdSync));

            gameObject.layer = 8;

            // Keeps only components that implement IPassiveSkill with IsRezist set; all others map
            // to null and are filtered out.
            DefenceSkills = GetComponents<MonoBehaviour>().Select(mb =>
                {
                    var skill = mb as IPassiveSkill;
                    if (skill == null || skill.IsRezist == false) return null;
                    return skill;
                }).Where(mb => mb != null).ToArray();

            DefendData = new DefendData()
            {
                Target = this,
                TargetSystem = GetComponent<TargetSystem>(),
                EffectController = GetComponent<EffectController>(),
                Skills = DefenceSkills,
                Stats = stats
            };
        }

        private void OnCommandIdSync(byte id)
        {
            CommandId = id;
        }

        /// <summary>
        /// Derived classes call this to raise CommandChange with the new command id; nothing is
        /// raised when no one has subscribed.
        /// </summary>
        protected void OnComandChange(byte commandId)
        {
            if (CommandChange != null)
                CommandChange(commandId);
        }

        private void OnHpSync(float hp)
        {
            Hp = hp;
        }

        public abstract void Registration();

        public abstract void Stop();

        public abstract void ResetComponent();

        public abstract void SysReinit(bool isController);
    }

    class TempTarget : Target, IDynamicTarget, ITarget, IPlayerComponent
    {
        public override void Stop()
        {
        }

        public override void ResetComponent()
        {
        }

        public override void SysReinit(bool isController)
        {
        }

        public override float Hp
        {
            // Always reads 1000 and ignores writes, so Hp checks never see this target as dead.
            get { return 1000f; }
            set { }
        }

        public override float Defence { get; set; }

        public override DefType DefType { get; set; }

        public override byte CommandId { get; set; }

        public override bool IsAttackable
        {
            // Never attackable, so TargetSystem.Registration tags it but leaves it out of the
            // shared target set.
            get { return false; }
            set { }
        }

        public override void Registration()
        {
        }

        /// <summary>
        /// Hides the base field behind a property with a private setter; code holding the base type
        /// still sees the field.
        /// </summary>
        public new bool IsFly
        {
            get { return base.IsFly; }
            private set { base.IsFly = value; }
        }

        public AttackType AttackType { get; set; }
    }
}
