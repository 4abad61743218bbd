/*
 * Defines a skill whose only behaviour is reporting the PlayerArmor2 effect; activation and stat
 * scaling do nothing.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions
{
public class PlayerArmor2 : Skill{

    #region implemented abstract members of Skill

	public override ObjectEffect Effect {
		get { return ObjectEffect.PlayerArmor2; }
	}

	#endregion

	#region implemented abstract members of ArtifactSkill

	public override void Activate ()
	{

	}

	#endregion

	public override void ScaleStats (float coef)
	{
	}
}
}
