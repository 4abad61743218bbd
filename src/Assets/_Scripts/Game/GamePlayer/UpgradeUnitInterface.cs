/*
 * Pairs upgrade stats with a cost and shows an upgrade button only when its target's command
 * matches the local side.
 */
using System;
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract;
using Assets._Scripts.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Game.GamePlayer
{
    [Serializable]
    public class UnitUpgrade
    {
        public UnitStats UnitStats;
        public int Cost;
    }

    public class UpgradeButton : All.Abstract.Button, All.Abstract.Interfaces.IInitializable
    {
        public Target Target;


        public void Init()
        {
            // Hidden on the main player for command 1 and on the other side for command 0; any
            // other id stays visible.
            if((NetServices.Instance.IsMainPlayer && Target.CommandId == 1) || 
                (!NetServices.Instance.IsMainPlayer && Target.CommandId == 0))
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);
        }
    }
}
