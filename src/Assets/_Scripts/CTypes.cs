/*
 * Declares four enumerations with no logic: attack parameters, attack types, defense types and
 * animation states.
 */
namespace Assets._Scripts
{
    /// <summary>
    /// Members take implicit integer values from zero in declaration order, so inserting or
    /// reordering members changes those values.
    /// </summary>
    public enum AttackParametr {
        Melee,
        Ranged,
        Physics,
        Magic,
        Spells,
        God
    }

    public enum AttackType {
        Normal,
        Pierce,
        Magic,
        Chaos,
        Siege,
        Hero,
        Spells
    }

    public enum DefType {
        Unarmored,
        Light,
        Medium,
        Heavy,
        Fortired,
        Divine,
        Hero
    }

    public enum AnimationStates{
        Move,
        Attack,
        Death
    }
}
