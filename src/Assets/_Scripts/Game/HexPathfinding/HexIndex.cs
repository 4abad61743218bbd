/*
 * Declares HexIndex, an empty internal class with no fields or methods.
 */
namespace Assets._Scripts.Game.HexPathfinding
{
    class HexIndex
    {
    }
}
