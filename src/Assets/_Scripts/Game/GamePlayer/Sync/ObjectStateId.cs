namespace Assets._Scripts.Game.GamePlayer.Sync
{
    /// <summary>
    /// Keys of the sync stream, one byte each. A block opens with Id and the view id; senders
    /// write it as Id and NetServices reads it as ObjectType, so the two are one value.
    /// </summary>
    public enum ObjectStateId : byte
    {
        Id,
        ObjectType = Id,
        CommandId,
        Hp,
        Position,
        Velocity,
        Speed,
        Rotation,
        IsDeath,
        DeathType,
        IsAttack,
        AttackType,
        TargetId,
        Effects,
        UseEffects
    }
}
