// The example's scene builders, registered by the build index and name that the game's code loads.
using UnityStandIn;

namespace Example
{
    internal static class Scenes
    {
        internal static void Register()
        {
            ResourceFiles.Register();
            UnitDatabases.Load();
            Engine.RegisterScene(0, "MainMenu", MenuScene.Build);
            BattleScenes.Register();
        }
    }
}
