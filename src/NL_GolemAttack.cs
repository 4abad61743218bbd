/*
 * Passive skill that always reports itself triggered with a zero modifier. Its Activate and
 * ScaleStats are empty, so invoking it does nothing else.
 */
using UnityEngine;
using Assets._Scripts;

using Assets._Scripts.Game.GamePlayer;
using Assets._Scripts.Game.GamePlayer.FightSystem;

[AddComponentMenu("PlayerObject/Nature/AttackEffect")]
public class NL_GolemAttack : Skill, IPassiveSkill
{
	public bool IsRezist { get { return false; } }

	public override ObjectEffect Effect
	{
		get{ return ObjectEffect.NL_GolemAttack; }
	}

	public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs, AttackData attackData, DefendData defendData, float force, out float modify)
	{
		modify = 0f;
		Activate();
		return true;
	}

	public override void Activate()
	{

	}

	public override void ScaleStats(float coef)
	{

	}
}
