/*
 * Declares what a skill exposes: its effect, duration, activation time, attack type and
 * parameters, an Activate call, and Start, Time and End hooks, mirrored once for the user side and
 * once for the target side.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;

namespace Assets._Scripts.Game.GamePlayer
{
    /// <summary>
    /// A skill whose effect EffectController raises on its user and its target.
    /// </summary>
    public interface ISkill
    {
        ObjectEffect Effect { get; }
        float Duration { get; }
        bool IsTimeEffect { get; }
        float ActivateTime { get; }
        AttackType AttackType { get; }
        AttackParametr[] Parametrs { get; }
        void Activate();
        /// <summary>
        /// Every hook takes both the user and the target, so a hook on one side can also see the
        /// other.
        /// </summary>
        void StartEffectUser(ObjectData user, ObjectData target);
        void TimeEffectUser(ObjectData user, ObjectData target);
        void EndEffectUser(ObjectData user, ObjectData target);
        void StartEffectTarget(ObjectData user, ObjectData target);
        void TimeEffectTarget(ObjectData user, ObjectData target);
        void EndEffectTarget(ObjectData user, ObjectData target);
    }
}
