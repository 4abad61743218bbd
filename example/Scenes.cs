// The example's scene builders, registered by the build index and name that the game's code loads.
namespace Example
{
    internal static class Scenes
    {
        internal static void Register()
        {
            ResourceFiles.Register();
            UnitDatabases.Load();
            BattleScenes.Register();
        }
    }
}
