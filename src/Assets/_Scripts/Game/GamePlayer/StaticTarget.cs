
/*
 * A building's combat target that keeps its health, defence and defence type in fields and tints
 * an optional health bar by team. Init copies the three values from DefendData.Stats, then
 * initialises the bar, registers itself with it and colours it. ResetComponent restores Hp from
 * the stats and registers with TargetSystem, and Stop unsubscribes from it. Setting CommandId
 * recolours the bar straight away.
 */
namespace Assets._Scripts.Game.GamePlayer
{
    using Object = UnityEngine.Object;
    using AddComponentMenu = UnityEngine.AddComponentMenu;
    using HideInInspector = UnityEngine.HideInInspector;

    [AddComponentMenu("PlayerObject/StaticTarget")]
    class StaticTarget : Target
    {
        [HideInInspector]
        public float hp;
        [HideInInspector]
        public float defence;

        public byte commandId;
        public DefType defType;
        public HpBar HpBar;

        private bool isInit = false;

        public override float Hp
        {
            get
            {
                return hp;
            }
            set
            {
                hp = value;
            }
        }

        public override float Defence
        {
            get
            {
                return defence;
            }
            set
            {
                defence = value;
            }
        }

        public override DefType DefType
        {
            get
            {
                return defType;
            }
            set
            {
                defType = value;
            }
        }

        public override byte CommandId
        {
            get
            {
                return commandId;
            }

            set
            {
                // OnComandChange gets the new id while the commandId field still holds the old
                // one.
                OnComandChange(value);

                commandId = value;

                if (HpBar != null)
                {
                    // The bar shows Enemy for team 0 seen by the main player, or team 1 seen by
                    // the other player. Every other pair is Friendly. For example, CommandId 0 on
                    // the main player gives Enemy, and CommandId 1 there gives Friendly.
                    HpBar.Color = (CommandId == 0 && NetServices.Instance.IsMainPlayer ||
                    CommandId == 1 && !NetServices.Instance.IsMainPlayer)
                    ? HpBar.ColorType.Enemy : HpBar.ColorType.Friendly;
                }
            }
        }

        public override void Registration()
        {
        }

        public override void Stop()
        {
            TargetSystem.Unsubscribe(this);
        }

        public override void ResetComponent()
        {
            Hp = DefendData.Stats.hp;
            TargetSystem.Registration(this);
        }

        public override void SysReinit(bool isController)
        {
        }

        public override void Init()
        {
            base.Init();

            var stats = DefendData.Stats;

            hp = stats.Hp;
            defence = stats.Defence;
            defType = stats.DefType;

            // In this class SysReinit and Registration have empty bodies, so these calls do
            // nothing here.
            SysReinit(NetServices.Instance.IsMainPlayer);
            Registration();
            
            // The bar is initialised before the object is registered with it and before its colour
            // is set.
            if (HpBar != null) HpBar.Init();

            if (HpBar != null)
            {
                HpBar.RegistrateObject(this);
            }

            if (HpBar != null)
            {
                HpBar.Color = (CommandId == 0 && NetServices.Instance.IsMainPlayer ||
                    CommandId == 1 && !NetServices.Instance.IsMainPlayer)
                ? HpBar.ColorType.Enemy : HpBar.ColorType.Friendly;
            }
        }
    }
}
