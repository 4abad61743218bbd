/*
 * Implements a skill that brings back a recently fallen soldier from its own team. Deaths are
 * recorded in a static list shared by all instances and cleared when a scene unloads. IsCanInvoke
 * drops stale entries and picks a nearby one, leaving its position in `_index`. Action then
 * removes that entry and spawns the soldier at its recorded grid position. The skill effect is
 * applied to the new soldier.
 */
using System;
using Assets._Scripts.AudioControl;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using Assets._Scripts.Game.HexPathfinding;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions.HumanSkills
{
	[AddComponentMenu("PlayerObject/Skills/Ressurection")]
	internal class RessurectionActions : Skill, IOrderableAction
	{
		/// <summary>
		/// Deaths older than this many seconds can no longer be revived.
		/// </summary>
		public const float RessurectionTime = 15f;
		public int order;

		public static readonly System.Collections.Generic.List<DeathCertificate> RessurectionList;
		private int _index;
		private bool _isAnimate;

		static RessurectionActions()
		{
			RessurectionList = new System.Collections.Generic.List<DeathCertificate>();
			SceneManager.sceneUnloaded += _ => RessurectionList.Clear();
		}

		private float _lastUseTime = -200f;

		public void ResetComponent()
		{}

		public void SysReinit(bool isController)
		{}

		public int Order
		{
			get { return order; }
			set { order = value; }
		}
		public bool IsCanInvoke
		{
			get
			{
				if (IsContinuous)
					return true;

				bool rollbackPassed = _lastUseTime + RollbackTime < Time.time;

				if(!rollbackPassed)
					return false;

				// Each check that gets past the cooldown moves the last use forward by one second.
				// On success, Action overwrites the value with the current time.
				_lastUseTime++;

				if (!IsInBattleArea)
					return false;

				// Removes only the leading run of entries older than RessurectionTime. An entry
				// behind a fresh one stays until every entry ahead of it has expired.
				for (_index = 0; _index < RessurectionList.Count;)
				{
					if (Time.time - RessurectionList[_index].DeathTime < RessurectionTime)
						break;

					++_index;
				}

				RessurectionList.RemoveRange(0, _index);

				if (RessurectionList.Count == 0)
					return false;

				_index = 0;

				for (; _index < RessurectionList.Count; _index++)
				{
					if (RessurectionList[_index].CommandId == AttackData.Target.CommandId)
					{
						// A squared distance under 400 means the death happened within 20 units of
						// this unit.
						if ((transform.position - GridBuilder.Instance.Grid.GetIndexPosition(RessurectionList[_index].Position)).sqrMagnitude < 400)
							break;
					}
				}

				return _index != RessurectionList.Count;
			}
			set { }
		}

		public bool IsContinuous { get; set; }

		public void Action()
		{
			if(IsContinuous)
			{
				if(_isAnimate && _lastUseTime + 0.2f <= Time.time)
				{
					_isAnimate = false;
					Animator.SetBool(ActivationAnimationKey, _isAnimate);
				}

				if(_lastUseTime + ActivateTime <= Time.time)
					Stop();
				
				return;
			}

			IsContinuous = true;
			Activate();
			_lastUseTime = Time.time;
			// Uses the index chosen by the preceding IsCanInvoke. Because the list is shared, that
			// call must come right before this one.
			DeathCertificate deathCertificate = RessurectionList[_index];
			RessurectionList.RemoveAt(_index);

			// The soldier is spawned for this unit's team at the recorded grid index, with its
			// prefab key derived from the stored name.
			GameObject solder = NetServices.Instance.GetFreeObject(
					NetServices.NameToKey(deathCertificate.Name), AttackData.Target.CommandId, deathCertificate.Position, Quaternion.identity, false);

			MergeAttack.SetSkillDamage(AttackData, solder.GetComponent<Target>().DefendData, this);
		}

		public void Stop()
		{
			IsContinuous = false;
			_isAnimate = false;
			Animator.SetBool(ActivationAnimationKey, _isAnimate);
		}

		public event System.Action<IOrderableAction> ComplateEvent;
		public override ObjectEffect Effect
		{
			get { return ObjectEffect.Ressurection; }
		}

		public override void Activate()
		{
			_isAnimate = true;
			ActiveActivate();
		}

		public override void ScaleStats(float coef)
		{}
	}

	/// <summary>
	/// Record of one death: the team, the time of death, the grid index and the name used to spawn
	/// the unit again.
	/// </summary>
	class DeathCertificate
	{
		public byte CommandId;
		public float DeathTime;
		public Index Position;
		public string Name;
	}
}
