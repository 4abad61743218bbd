/*
 * Tracks the effects on one game object in two lists: effects it applied as user and effects it
 * received as target. Each effect is shown with a pooled visual and a sound. The static RiseEffect
 * routes a skill's start, end and tick callbacks to both sides' controllers. Update expires
 * entries and ticks them about once per second, and removal stops the visual, returns it to the
 * pool and runs the end callback. SyncEffect mirrors effect ids without those callbacks, and the
 * ids shown plus the matching Stop ids are appended to two public buffers. Init must run before
 * Update, which reads the cached Target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Scripts.All.Abstract.Interfaces;
using static Assets._Scripts.All.Feature;
using Assets._Scripts.AudioControl;
using Assets._Scripts.Game.GamePlayer.Effects;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer
{
    [AddComponentMenu("PlayerObject/EffectController")]
    public class EffectController : MonoBehaviour, IPlayerComponent, IInitializable
    {
        /// <summary>
        /// Membership tables for IsPositiveSkill and IsNegativeSkill; an id in neither counts as
        /// neither, and PositivEffects reports only ids from the positive table.
        /// </summary>
        private static readonly ObjectEffect[] PositiveEffects = { ObjectEffect.Blessing, ObjectEffect.HolyPower, ObjectEffect.Rejuvenation, ObjectEffect.FeralRage, ObjectEffect.Slumber };
        private static readonly ObjectEffect[] NegativeEffects = { ObjectEffect.Bash, ObjectEffect.SlowPoison, ObjectEffect.Web, ObjectEffect.Infest, ObjectEffect.Banish };
        /// <summary>
        /// Effects that have a paired Stop id, filled once by the static constructor; elsewhere the
        /// code treats such an effect's Stop id as its own value plus one, and a Stop id minus one
        /// as its base effect.
        /// </summary>
        private static readonly List<ObjectEffect> Stopable;


        static EffectController()
        {
            // Enum.GetNames lists names in value order, so for a pair declared as Foo then FooStop
            // the loop finds FooStop at i and adds the name just before it, Foo.
            var names = Enum.GetNames(typeof(ObjectEffect));
            Stopable = new List<ObjectEffect>();
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i].Contains("Stop"))
                {
                    Stopable.Add((ObjectEffect)Enum.Parse(typeof(ObjectEffect), names[i - 1]));
                }
            }
        }

        /// <summary>
        /// One active effect entry. Time is the absolute Time.time at which it expires, and
        /// NextTickTime is the absolute time of its next OnTick call. IsHasDurability separates a
        /// timed entry from a one-second instant one, and Effect is the pooled visual or null.
        /// </summary>
        public class EffectActions
        {
            public ObjectEffect EffectId;
            public bool IsHasDurability;
            public float Time;
            public float NextTickTime;
            public Effect Effect;
            public Action OnTick;
            public Action OnEnd;
        }

        /// <summary>
        /// Effects received as target and effects applied as user; RiseEffect keeps each ordered by
        /// ascending Time, while SyncEffect appends entries without sorting.
        /// </summary>
        private readonly List<EffectActions> _objectEffectsTarget = new List<EffectActions>();
        private readonly List<EffectActions> _objectEffectsUser = new List<EffectActions>();

        /// <summary>
        /// Gets each id a view method shows, plus the Stop id of each stopable effect that ends
        /// while the component is enabled.
        /// </summary>
        [HideInInspector]
        public readonly List<ObjectEffect> UsedEffectsBuffer = new List<ObjectEffect>();

        public readonly List<ObjectEffect> TargetEffectsBuffer = new List<ObjectEffect>();

        /// <summary>
        /// One skill per effect id; SkillReg overwrites an earlier registration for the same id,
        /// and GetSkill returns null for an id never registered.
        /// </summary>
        private readonly Dictionary<ObjectEffect, ISkill> _usableSkills = new Dictionary<ObjectEffect, ISkill>();

        public event Action<ObjectEffect> AddUserEffect;
        public event Action<ObjectEffect> AddTargetEffect;

        private Target _target;
        private Animator _animator;

        public void SkillReg(ISkill skill, ObjectEffect effect)
        {
            _usableSkills[effect] = skill;
        }

        public ISkill GetSkill(ObjectEffect effect)
        {
            return !_usableSkills.ContainsKey(effect) ? null : _usableSkills[effect];
        }

        private static bool IsStopable(ObjectEffect effect)
        {
            return Stopable.Contains(effect);
        }

        public static bool IsPositiveSkill(ObjectEffect effect)
        {
            return Array.Exists(PositiveEffects, eff => eff == effect);
        }

        public static bool IsNegativeSkill(ObjectEffect effect)
        {
            return Array.Exists(NegativeEffects, eff => eff == effect);
        }

        /// <summary>
        /// Returns the distinct positive effects active on either list and, along the way, removes
        /// expired entries, running their end callbacks.
        /// </summary>
        public List<ObjectEffect> PositivEffects()
        {
            var eff = new List<ObjectEffect>(_objectEffectsTarget.Count);
            // The index advances only when the entry at i stays, because RemoveAt shifts the next
            // entry into slot i.
            for (var i = 0; i < _objectEffectsTarget.Count;)
            {
                if (_objectEffectsTarget[i].Time <= Time.time) RemoveEffectTarget(_objectEffectsTarget[i].EffectId, i);
                else
                {
                    if (IsPositiveSkill(_objectEffectsTarget[i].EffectId)) eff.Add(_objectEffectsTarget[i].EffectId);
                    i++;
                }
            }

            for (var i = 0; i < _objectEffectsUser.Count;)
            {
                if (_objectEffectsUser[i].Time <= Time.time) RemoveEffectUser(_objectEffectsUser[i].EffectId, i);
                else
                {
                    // Ids already found on the target list are skipped, so an effect present on
                    // both lists is reported once.
                    if (IsPositiveSkill(_objectEffectsUser[i].EffectId) && !eff.Contains(_objectEffectsUser[i].EffectId))
                    {
                        eff.Add(_objectEffectsUser[i].EffectId);
                    }
                    i++;
                }
            }

            return eff;
        }


        /// <summary>
        /// Runs func on the first entry with this id in the target list, then on the first in the
        /// user list, so it may run zero, one or two times. Changes it makes to Time do not re-sort
        /// the list.
        /// </summary>
        public void UpdateEffect(ObjectEffect effect, Action<EffectActions> func)
        {
            var ea = _objectEffectsTarget.Find(action => action.EffectId == effect);

            if (ea != null)
            {
                func(ea);
            }

            ea = _objectEffectsUser.Find(action => action.EffectId == effect);

            if (ea != null)
            {
                func(ea);
            }
        }

        private void Update()
        {
            // While Hp is zero or below, timed entries are ended on every frame and nothing ticks
            // or expires; entries without a duration are left until Stop.
            if (_target.Hp <= 0)
            {
                DeathStop();
                return;
            }

            // Expired entries are removed first. A surviving entry ticks once its NextTickTime has
            // come, and the next tick is set one second after that frame. Example: raised at 10.0,
            // it ticks on a frame at 10.02, then on the first frame at or after 11.02.
            for (var i = 0; i < _objectEffectsTarget.Count;)
            {
                if (_objectEffectsTarget[i].Time <= Time.time)
                {
                    RemoveEffectTarget(_objectEffectsTarget[i].EffectId, i);
                }
                else
                {
                    if (_objectEffectsTarget[i].NextTickTime <= Time.time)
                    {
                        _objectEffectsTarget[i].NextTickTime = Time.time + 1;
                        // Entries raised without a tick callback have NextTickTime float.MaxValue
                        // and never get here; entries added by SyncEffect keep Time 0, so the
                        // expiry branch takes them first.
                        _objectEffectsTarget[i].OnTick();
                    }
                    i++;
                }
            }

            for (var i = 0; i < _objectEffectsUser.Count;)
            {
                if (_objectEffectsUser[i].Time <= Time.time)
                {
                    RemoveEffectUser(_objectEffectsUser[i].EffectId, i);
                }
                else
                {
                    if (_objectEffectsUser[i].NextTickTime <= Time.time)
                    {
                        _objectEffectsUser[i].NextTickTime = Time.time + 1;
                        _objectEffectsUser[i].OnTick();
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Applies one skill use to both sides, each with the same id and duration: the user's
        /// controller gets the skill's user callbacks and the target's controller gets its target
        /// callbacks. A tick callback is passed only when skill.IsTimeEffect, otherwise null, and a
        /// side with no EffectController is skipped.
        /// </summary>
        public static void RiseEffect(FightSystem.ObjectData user, FightSystem.ObjectData target, ISkill skill)
        {
            if (user.EffectController)
            {
                user.EffectController.RiseEffectUser(skill.Effect, skill.Duration, () => skill.StartEffectUser(user, target), () => skill.EndEffectUser(user, target), skill.IsTimeEffect ? () => skill.TimeEffectUser(user, target) : (Action)null);
            }
            if (target.EffectController)
            {
                target.EffectController.RiseEffectTarget(skill.Effect, skill.Duration, () => skill.StartEffectTarget(user, target), () => skill.EndEffectTarget(user, target), skill.IsTimeEffect ? () => skill.TimeEffectTarget(user, target) : (Action)null);
            }
        }

        public bool IsCanAddEffectUser(ObjectEffect effect)
        {
            return IsCanAddEffect(_objectEffectsUser, effect);
        }

        /// <summary>
        /// index must point at an entry of the user list; any Stop id goes to UsedEffectsBuffer.
        /// </summary>
        public void RemoveEffectUser(ObjectEffect effect, int index)
        {
            RemoveEffect(_objectEffectsUser, UsedEffectsBuffer, effect, index);
        }

        public void RiseEffectUser(ObjectEffect effect, float duration, Action onStart, Action onEnd, Action onTime)
        {
            RiseEffect(_objectEffectsUser, UserEffectView, effect, duration, onStart, onEnd, onTime);
            // AddUserEffect is raised even when RiseEffect returned early because the component is
            // disabled, or when it only refreshed an existing timed entry.
            OnAddUserEffect(effect);
        }

        /// <summary>
        /// Mirrors an effect id through SyncEffect, without callbacks, then activates the
        /// registered skill if there is one.
        /// </summary>
        public void SyncEffectUser(ObjectEffect effect)
        {
            SyncEffect(_objectEffectsUser, UserEffectView, effect);
            var skill = GetSkill(effect);
            if (skill == null)return;
            skill.Activate();
            // When ActivateTime is above zero and an Animator exists, the activation bool is
            // switched off 0.2 s later. The cast expects the registered skill to be a
            // FightSystem.Skill.
            if (!(skill.ActivateTime > 0) || _animator == null)return;
            this.Invoke(0.2f, () => _animator.SetBool(((FightSystem.Skill)skill).ActivationAnimationKey, false));
            
        }

        /// <summary>
        /// Records the id in UsedEffectsBuffer, then fetches and places the pooled visual for the
        /// user-side ids it lists. Any other id gets no visual and null, so its entry is tracked
        /// without one. Registrate gets this transform and an offset, while the position cases
        /// place the visual once at a world point.
        /// </summary>
        private Effect UserEffectView(ObjectEffect objectEffect)
        {
            UsedEffectsBuffer.Add(objectEffect);
            Effect effect = null;
            switch (objectEffect)
            {
                case ObjectEffect.CriticalStrike:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.transform.position = transform.position + new Vector3(0, 3, 0);
                    break;
                case ObjectEffect.Tsunami:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    // Castles are sorted by CommandId and indexed by the user's CommandId, so this
                    // expects one castle for each of commands 0 and 1. The wave starts at the
                    // user's castle and heads for the other; for example, CommandId 1 starts at
                    // castles[1] and targets castles[0].
                    var castles = TargetSystem.Targets.Where(t => (t.IsBuilding && ((Component)t).name.Contains("Castle"))).OrderBy(target => target.CommandId).ToArray();
                    var ef = (TsunamiEffects)effect;
                    var user = GetComponent<Target>().CommandId;
                    ef.StartPoint = ((Target)castles[user]).transform.position;
                    ef.TargetPoint = ((Target)castles[user == 0 ? 1 : 0]).transform.position;
                    // Targets of other commands that are neither buildings nor flying are handed
                    // to the wave.
                    ef.Enemys = TargetSystem.Targets.Where(t => t.CommandId != user && !t.IsBuilding && !t.DefendData.Stats.IsFly).Cast<Target>().ToList();
                    ef.Skill = GetSkill(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 0, 0));
                    break;
                case ObjectEffect.Ressurection:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    var resEf = (SplitEffect)effect;
                    resEf.IsUser = true;
                    effect.Registrate(transform, new Vector3(0, 0, 0));
                    break;
                case ObjectEffect.Cleaving:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, Vector3.zero);
                    break;
                case ObjectEffect.FeralRage:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, Vector3.zero);
                    break;
                case ObjectEffect.Slumber:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 0, 0));
                    break;
            }
            // A sound plays only when a visual was found.
            if (effect)
            {
                AudioPlayer.Instance.PlayOnObject(effect.transform, effect.AudioTag);
            }
            return effect;
        }

        public bool IsCanAddEffectTarget(ObjectEffect effect)
        {
            return IsCanAddEffect(_objectEffectsTarget, effect);
        }


        public void RemoveEffectTarget(ObjectEffect effect, int index)
        {
            // index must point at an entry of the target list; any Stop id goes to
            // TargetEffectsBuffer.
            RemoveEffect(_objectEffectsTarget, TargetEffectsBuffer, effect, index);
        }

        public void RiseEffectTarget(ObjectEffect effect, float duration, Action onStart, Action onEnd, Action onTime)
        {
            RiseEffect(_objectEffectsTarget, TargetEffectView, effect, duration, onStart, onEnd, onTime);
            // AddTargetEffect is raised whether or not RiseEffect did anything.
            OnAddTargetEffect(effect);
        }

        public void SyncEffectTarget(ObjectEffect effect)
        {
            SyncEffect(_objectEffectsTarget, TargetEffectView, effect);
        }

        /// <summary>
        /// Same pattern as UserEffectView for effects received as target: the id goes to
        /// TargetEffectsBuffer, and each listed id gets its pooled visual with its own offset.
        /// </summary>
        private Effect TargetEffectView(ObjectEffect objectEffect)
        {
            TargetEffectsBuffer.Add(objectEffect);
            Effect effect = null;
            switch (objectEffect)
            {
                case ObjectEffect.Bash:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.transform.position = transform.position + new Vector3(0, 4, 0);
                    break;
                case ObjectEffect.Blessing:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 4, 0));
                    break;
                case ObjectEffect.ArmorAura:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 0, 0));
                    break;
                case ObjectEffect.HolyPower:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 4, 0));
                    break;
                case ObjectEffect.ChainLighting:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 0, 0));
                    break;
                case ObjectEffect.Infest:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 4, 0));
                    break;
                case ObjectEffect.NaturesTouch:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 0, 0));
                    break;
                case ObjectEffect.Rejuvenation:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 1, 0));
                    break;
                case ObjectEffect.SlowPoison:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 1, 0));
                    break;
                case ObjectEffect.Web:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 0.5f, 0));
                    break;
                case ObjectEffect.NaturesAura:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 0, 0));
                    break;
                case ObjectEffect.Chamber:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.transform.position = transform.position;
                    break;
                case ObjectEffect.Evade:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.transform.position = transform.position + new Vector3(0, 3, 0);
                    break;
                case ObjectEffect.Taunt:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 3, 0));
                    break;
                case ObjectEffect.Ressurection:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    var resEf = (SplitEffect)effect;
                    // Same pooled visual as the user-side case, flagged as the target half.
                    resEf.IsUser = false;
                    effect.Registrate(transform, new Vector3(0, 0, 0));
                    break;
                case ObjectEffect.AbolishMagic:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 3, 0));
                    break;
                case ObjectEffect.PlayerArmorAura:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 0, 0));
                    break;
                case ObjectEffect.AttackAura:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 0, 0));
                    break;
                case ObjectEffect.Manaburn:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 1, 0));
                    break;
                case ObjectEffect.Banish:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 2, 0));
                    break;
                case ObjectEffect.BouncingAttack:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 1, 0));
                    break;
                case ObjectEffect.AttackReduceAura:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 3, 0));
                    break;
                case ObjectEffect.Pulverize:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 0, 0));
                    break;
                case ObjectEffect.NL_GolemAttack:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 0, 0));
                    break;
                case ObjectEffect.PlayerArmor2:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 3, 0));
                    break;
                case ObjectEffect.AttackAura2:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 3, 0));
                    break;
                case ObjectEffect.Earthquake:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 0, 0));
                    break;
                case ObjectEffect.PoisonSplesh:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 0, 0));
                    break;
                case ObjectEffect.SummonTreants:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 0, 0));
                    break;
                case ObjectEffect.TreantsSprout:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 0, 0));
                    break;
                case ObjectEffect.ControlEnamy:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0, 3, 0));
                    break;
                case ObjectEffect.MeleeAttack:
                    effect = EffectPool.Instance.GetFreeObject(objectEffect);
                    effect.Registrate(transform, new Vector3(0.5f, 2f, 0.5f));
                    break;
            }
            if (effect)
            {
                AudioPlayer.Instance.PlayOnObject(effect.transform, effect.AudioTag);
            }
            return effect;
        }

        /// <summary>
        /// Checks only the first entry with the id. Adding is allowed when there is none, or when
        /// that entry's Time has already passed but Update has not yet removed it.
        /// </summary>
        private bool IsCanAddEffect(List<EffectActions> objectEffects, ObjectEffect effect)
        {
            var i = objectEffects.FindIndex(action => action.EffectId == effect);
            if (i >= 0)
            {
                return objectEffects[i].Time < Time.time;
            }
            return true;
        }

        /// <summary>
        /// Order matters: the visual is stopped and pooled, the Stop id is buffered, OnEnd runs,
        /// and only then is the entry removed, so index stays valid to the end. A null buffer, as
        /// SyncEffect passes, or a disabled component records no Stop id.
        /// </summary>
        private void RemoveEffect(List<EffectActions> objectEffects, List<ObjectEffect> buffer, ObjectEffect effect, int index)
        {
            if (objectEffects[index].Effect != null)
            {
                objectEffects[index].Effect.Stop();
                EffectPool.Instance.ReturnObject(effect, objectEffects[index].Effect);
            }
            if (buffer != null)
                if (enabled && IsStopable(effect))
                {
                    buffer.Add(effect + 1);
                }
            if (objectEffects[index].OnEnd != null) objectEffects[index].OnEnd();

            objectEffects.RemoveAt(index);
        }

        private void RiseEffect(List<EffectActions> objectEffects, Func<ObjectEffect, Effect> viewEffect, ObjectEffect effect, float duration, Action onStart, Action onEnd, Action onTime)
        {
            // Does nothing while disabled.
            if (!enabled) return;
            // A positive duration makes a timed entry. If one with the same id exists, only its
            // expiry moves to now plus duration and it is moved to its sorted place: no new
            // onStart, visual or tick reset. Zero or negative duration makes a one-second instant
            // entry, always added anew, even beside one with the same id.
            var isTimeEffect = duration > 0;
            int i;
            if (isTimeEffect)
            {
                i = objectEffects.FindIndex(a => a.EffectId == effect);
                if (i > -1)
                {
                    var ef = objectEffects[i];
                    ef.Time = Time.time + duration;
                    objectEffects.RemoveAt(i);
                    // Reinserts before the first entry that expires later; if none does, the
                    // Contains check below appends it at the end.
                    for (i = 0; i < objectEffects.Count; i++)
                    {
                        if (ef.Time < objectEffects[i].Time)
                        {
                            objectEffects.Insert(i, ef);
                            break;
                        }
                    }
                    if (!objectEffects.Contains(ef)) objectEffects.Add(ef);
                    return;
                }
            }
            else duration = 1;
            // onStart runs before the new entry is listed, so it cannot find this effect in the
            // lists yet.
            if (onStart != null) onStart();
            // NextTickTime starts at now, so a tick callback first runs on the next Update pass;
            // without one it is float.MaxValue and never fires.
            var ea = new EffectActions
            {
                EffectId = effect,
                OnEnd = onEnd,
                OnTick = onTime,
                IsHasDurability = isTimeEffect,
                Time = Time.time + duration,
                NextTickTime = onTime == null ? float.MaxValue : Time.time
            };
            // Keeps ascending Time: with Times [5, 8], a new entry at 6 is inserted at index 1,
            // giving [5, 6, 8]. A new entry at 9 leaves the loop with i equal to Count, and the
            // check below appends it; an empty list skips the loop and is caught by the same
            // check.
            for (i = 0; i < objectEffects.Count; i++)
            {
                if (ea.Time < objectEffects[i].Time)
                {
                    objectEffects.Insert(i, ea);
                    break;
                }
            }
            if (objectEffects.Count == 0 || (objectEffects.Count == i && objectEffects[i - 1] != ea)) objectEffects.Add(ea);
            // The visual is fetched after the entry is listed and attached only when the view
            // method returned one.
            var e = viewEffect(effect);
            if (e)
            {
                ea.Effect = e;
                e.Play();
            }
        }

        private void SyncEffect(List<EffectActions> objectEffects, Func<ObjectEffect, Effect> viewEffect, ObjectEffect effect)
        {
            // A stopable id already present is ignored, so a repeated sync does not stack a second
            // visual.
            var index = objectEffects.FindIndex(a => a.EffectId == effect);
            if (index > -1 && IsStopable(effect)) return;
            // A Stop id removes the first entry of its base id, value minus one, passing no buffer
            // so no new Stop id is recorded; a Stop id with no matching entry is ignored.
            if (effect.ToString().EndsWith("Stop"))
            {
                effect -= 1;
                index = objectEffects.FindIndex(a => a.EffectId == effect);
                if (index < 0) return;
                RemoveEffect(objectEffects, null, effect, index);
                return;
            }
            // Stopable effects stay listed until their Stop id arrives, while other ids are not
            // listed and their visual goes back to the pool after two seconds. The entry's Time
            // stays 0, so an Update pass on this component would treat a kept entry as expired.
            var ea = new EffectActions { EffectId = effect };
            if (IsStopable(effect))
                objectEffects.Add(ea);
            else
                StartCoroutine(_Stoper(ea));
            // StartCoroutine runs _Stoper only up to its first wait, so ea.Effect, set just below,
            // is in place when it resumes.
            var e = viewEffect(effect);
            if (e)
            {
                ea.Effect = e;
                e.Play();
            }
        }


        /// <summary>
        /// Ends every entry as RemoveEffect does, buffering Stop ids while enabled, then empties
        /// the list in one step after the loop, since changing it inside foreach would throw.
        /// </summary>
        private void Clear(List<EffectActions> effectActionses, List<ObjectEffect> syncBuffer)
        {
            foreach (var effectActions in effectActionses)
            {
                if (effectActions.Effect != null)
                {
                    effectActions.Effect.Stop();
                    EffectPool.Instance.ReturnObject(effectActions.EffectId, effectActions.Effect);
                }
                if (enabled)
                    if (IsStopable(effectActions.EffectId))
                    {
                        syncBuffer.Add(effectActions.EffectId + 1);
                    }
                if (effectActions.OnEnd != null) effectActions.OnEnd();
            }

            effectActionses.Clear();
        }

        /// <summary>
        /// Ends timed effects only: their visual is returned and their OnEnd and Stop ids run.
        /// Entries with no duration stay in the list, untouched, until Stop clears them.
        /// </summary>
        private void ClearDurabe(List<EffectActions> effectActionses, List<ObjectEffect> syncBuffer)
        {
            foreach (var effectActions in effectActionses)
            {
                if (!effectActions.IsHasDurability) continue;
                if (effectActions.Effect != null)
                {
                    effectActions.Effect.Stop();
                    EffectPool.Instance.ReturnObject(effectActions.EffectId, effectActions.Effect);
                }
                if (enabled)
                    if (IsStopable(effectActions.EffectId))
                    {
                        syncBuffer.Add(effectActions.EffectId + 1);
                    }
                if (effectActions.OnEnd != null) effectActions.OnEnd();
            }
            // Removed after the loop, since changing the list inside foreach would throw.
            effectActionses.RemoveAll(ea => ea.IsHasDurability);
        }

        /// <summary>
        /// Ends timed entries on both lists; Update calls it on each frame with Hp at or below
        /// zero, and later calls find nothing timed unless new entries were raised.
        /// </summary>
        private void DeathStop()
        {
            ClearDurabe(_objectEffectsTarget, TargetEffectsBuffer);
            ClearDurabe(_objectEffectsUser, UsedEffectsBuffer);
        }

        /// <summary>
        /// Clears both lists while still enabled, so stopable effects still record their Stop ids,
        /// and only then disables the component, which halts Update and makes RiseEffect ignore
        /// later calls.
        /// </summary>
        public void Stop()
        {
            Clear(_objectEffectsTarget, TargetEffectsBuffer);
            Clear(_objectEffectsUser, UsedEffectsBuffer);
            enabled = false;
        }


        public void ResetComponent()
        {
            // Enables the component only where NetServices reports the main player; elsewhere
            // RiseEffect ignores calls and Update does not run, while the Sync methods still work.
            SysReinit(NetServices.Instance.IsMainPlayer);
        }

        public void SysReinit(bool isController)
        {
            enabled = isController;
        }

        /// <summary>
        /// Waits two seconds, then stops and pools the visual of a synced effect that is not
        /// stopable; it does nothing if no visual was found.
        /// </summary>
        private System.Collections.IEnumerator _Stoper(EffectActions ea)
        {
            yield return new WaitForSeconds(2);
            if (ea.Effect == null)
                yield break;
            ea.Effect.Stop();
            EffectPool.Instance.ReturnObject(ea.EffectId, ea.Effect);
        }

        /// <summary>
        /// Raise the public events; virtual so a subclass can add handling around them.
        /// </summary>
        protected virtual void OnAddTargetEffect(ObjectEffect obj)
        {
            AddTargetEffect?.Invoke(obj);
        }

        protected virtual void OnAddUserEffect(ObjectEffect obj)
        {
            AddUserEffect?.Invoke(obj);
        }

        /// <summary>
        /// Caches the Target read by Update and the Animator used by SyncEffectUser; Update needs
        /// this call first, and the Animator may be null.
        /// </summary>
        public void Init()
        {
            _target = GetComponent<Target>();
            _animator = GetComponent<Animator>();
        }

    }
}
