/*
 * Builds the attack context for a player-level skills object once a game has started. Start waits
 * one frame, then subscribes to the game-start event so that Init is broadcast to this object and
 * its children. Init assembles AttackData from sibling components and asks any receiver to scale
 * its stats to base level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game;
using Assets._Scripts.Game.GamePlayer;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using Assets._Scripts.Game.GamePlayer.OrderableActions;
namespace Assets._Scripts.Game.GameControll
{
	public class PlayerSkills: MonoBehaviour, IInitializable
	{
		public AttackData AttackData;

		public PlayerAttack PlauerAttack;
		public PlayerArmor PlayerArmor;

		public PlayerAttack2 PlayerAttack2;
		public PlayerArmor2 PlayerArmor2;

		public PlayerHeal PlayerHeal;

		/// <summary>
		/// The subscription is made one frame after Start begins and is never removed, so every
		/// start event broadcasts Init again.
		/// </summary>
		IEnumerator Start () 
		{
			yield return null;
			NetServices.Instance.OnStartGame += ()=>this.BroadcastMessage("Init");
		}

		public void Init()
		{
			// Parametrs and Skills start as empty arrays, so the attack carries no extra
			// parameters or passive effects until something replaces them.
			AttackData = new AttackData
			{
				AttackType = AttackType.Normal,
				EffectController = GetComponent<EffectController>(),
				Parametrs = new AttackParametr[]{},
				Stats = GetComponent<ObjectStats>(),
				Target = GetComponent<Target>(),
				TargetSystem = GetComponent<TargetSystem>(),
				Skills = new IPassiveSkill[]{}
			};
			// The spells take their base strength, as a spawned unit's skills take its upgrade's.
			SendMessage("ScaleStats", 0f, SendMessageOptions.DontRequireReceiver);
		}
	}
}
