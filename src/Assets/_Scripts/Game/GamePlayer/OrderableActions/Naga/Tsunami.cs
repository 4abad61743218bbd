/*
 * Hits the enemy team's castle once the active time of a cast has run out. The first Action
 * records the cast time and activates. A later Action, once ActivateTime has passed, applies the
 * skill to the castle of the other CommandId and stops. IsCanInvoke checks only the cooldown and
 * the battle area, with no target search. The two castles are cached in static fields shared by
 * every Tsunami, and the static constructor clears them when a scene unloads so the next Init
 * looks them up again.
 */
using System;
using System.Linq;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions.Naga
{

    [AddComponentMenu("PlayerObject/Naga/Tsunami")]
    class Tsunami : Skill, IOrderableAction, IPlayerComponent, IAudible
    {
        public int order;

        public float damage;
        public float Damage { get; set; }

        private float _lastUseTime;

        static ITarget Castle0;
        static ITarget Castle1;

        static Tsunami()
        {
            SceneManager.sceneUnloaded += _ => { Castle0 = null; Castle1 = null; };
        }

        public override ObjectEffect Effect
        {
            get
            {
                return ObjectEffect.Tsunami;
            }
        }

        public int Order
        {
            get
            {
                return order;
            }
            set
            {
            }
        }

        public bool IsCanInvoke
        {
            get
            {
                if (IsContinuous == false &&
                    (_lastUseTime + RollbackTime > Time.time || !IsInBattleArea))
                    return false;
                else
                    return true;
            }
            set
            {

            }
        }

        public bool IsContinuous { get; set; }

        public void Action()
        {
            if (IsContinuous)
            {
                if (_lastUseTime + ActivateTime <= Time.time)
                {
                    // Team 0 strikes Castle1; any other CommandId strikes Castle0.
                    var enemyCastle = AttackData.Target.CommandId == 0 ? Castle1 : Castle0;
                    MergeAttack.SetSkillDamage(AttackData, enemyCastle.DefendData, this);
                    Stop();
                }
            }
            else
            {
                _lastUseTime = Time.time;
                IsContinuous = true;
                Activate();
            }
        }

        public override void Activate()
        {
            ActiveActivate();
        }

        public void Stop()
        {
            IsContinuous = false;
        }

        public event Action<IOrderableAction> ComplateEvent;

        public void ResetComponent()
        {
        }

        public void SysReinit(bool isController)
        {
        }


        public override void Init()
        {
            base.Init();
            // Only the main player looks the castles up; elsewhere the cache is left as it is.
            if (!NetServices.Instance.IsMainPlayer) return;

            if (Castle0 == null || Castle1 == null)
            {
                // A castle is a building whose GameObject name contains "Castle". First throws
                // InvalidOperationException if either team has none.
                var castles = TargetSystem.Targets.Where(t => t.IsBuilding && ((Component)t).name.Contains("Castle")).ToArray();
                Castle0 = castles.First(c => c.CommandId == 0);
                Castle1 = castles.First(c => c.CommandId == 1);
            }
        }

        public override void ScaleStats(float coef)
        {
            Damage = NetServices.CalculateCoeffDamage(damage, coef);
        }
    }
}
