using System;

namespace Assets._Scripts.Game.GamePlayer
{
    /// <summary>
    /// One of a unit's actions that BasicPlayerController runs in Order, the first that can run
    /// each frame. Every action is also a player component, so it is reset and stopped with the
    /// unit.
    /// </summary>
    public interface IOrderableAction : IPlayerComponent
    {
        int Order { get; }
        bool IsCanInvoke { get; }
        bool IsContinuous { get; }
        event Action<IOrderableAction> ComplateEvent;
        void Action();
    }
}
