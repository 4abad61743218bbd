using System;
using System.Collections.Generic;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using Assets._Scripts.Game.HexPathfinding;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer
{
    /// <summary>
    /// Something that can be damaged and aimed at; TargetSystem.Targets holds every registered one.
    /// </summary>
    public interface ITarget
    {
        float Hp { get; set; }
        byte CommandId { get; }
        DefType DefType { get; }
        PathNode Hex { get; set; }
        bool IsAttackable { get; }
        bool IsBuilding { get; }
        DefendData DefendData { get; }
        List<Predicate<ITarget>> TargetingPredicates { get; }
        Vector3 ObjectCenterOffset { get; }
        T GetComponent<T>();
    }
}
