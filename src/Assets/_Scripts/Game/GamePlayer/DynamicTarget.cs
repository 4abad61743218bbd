/*
 * A Target whose hp, defence, defence type, attack type and flying flag are copied from its
 * DefendData stats at Init, with defence then following OnDefenceChanged. Setting CommandId
 * recolours the hp bar: blue for the local side (command 0 on the main player, command 1
 * elsewhere), red otherwise. Registration and Stop add it to and remove it from TargetSystem.
 */
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer
{
	[AddComponentMenu("PlayerObject/DynamicTarget")]
	class DynamicTarget : Target, IDynamicTarget
	{
		private float hp;
		private float defence;
		private float minDamage;
		private float maxDamage;
		private byte commandId;
		private DefType defType;
		private AttackType attackType;
		[SerializeField]
		private HpBar HpBar;
		private bool isInit;

		public override float Hp { get { return hp; } set { hp = value;}}
		public override float Defence { get { return defence; } set { defence = value;}}
		public override DefType DefType { get { return defType; } set { defType = value;}}
		public bool IsFly { get { return base.IsFly; } private set { base.IsFly = value;}}
		public AttackType AttackType { get { return attackType; } set { attackType = value;}}

		public override byte CommandId { 
			get 
			{
				return commandId; 
			} 
			set 
			{
				// Runs before the field is written, so reading CommandId during this call still
				// returns the old id.
				OnComandChange (value);
				commandId = value; 
				if(HpBar != null) 
					HpBar.Color = (NetServices.Instance.IsMainPlayer && CommandId == 0
					               || !NetServices.Instance.IsMainPlayer && CommandId == 1) 
									? HpBar.ColorType.Blue : HpBar.ColorType.Red;
			}
		}

		public override void Registration ()
		{
			TargetSystem.Registration (this);
		}

		public override void Stop ()
		{
			TargetSystem.Unsubscribe (this);
		}

		public override void ResetComponent ()
		{
			// Restores hp from stats and registers again, undoing the unsubscribe done by Stop.
			Hp = DefendData.Stats.hp;
			Registration ();
		}

		public override void SysReinit (bool isController)
		{
		}

		public override void Init ()
		{
			base.Init ();
			var stats = DefendData.Stats;
			hp = stats.Hp;
			defence = stats.Defence;
			defType = stats.DefType;
			attackType = stats.AttackType;
			IsFly = stats.IsFly;
			stats.OnDefenceChanged += (value) => defence = value;
			SysReinit(NetServices.Instance.IsMainPlayer);
			if(HpBar != null) HpBar.Init();
			if(HpBar != null) HpBar.RegistrateObject(this);
			if(HpBar != null) 
			   HpBar.Color = (NetServices.Instance.IsMainPlayer && CommandId == 0
			               || !NetServices.Instance.IsMainPlayer && CommandId == 1)
								? HpBar.ColorType.Blue : HpBar.ColorType.Red;
		}
	}
}
