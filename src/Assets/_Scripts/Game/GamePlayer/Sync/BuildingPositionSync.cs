/*
 * Moves a building to each position received over the network. Init registers OnPositinSync for
 * the Position state on PlayerDataHandler.
 */
using Assets._Scripts.All.Abstract.Interfaces;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.Sync
{
    using AddComponentMenu = UnityEngine.AddComponentMenu;

    [AddComponentMenu("PlayerObject/Sync/BuildingPositionSync")]

    class BuildingPositionSync : MonoBehaviour, IPlayerComponent, IInitializable
    {
        public void Stop()
        {
        }

        public void ResetComponent()
        {
        }

        public void SysReinit(bool isController)
        {
        }

        public void Init()
        {
            PlayerDataHandler playerDataHandler = GetComponent<PlayerDataHandler>();
            playerDataHandler.RegistrateEvent(ObjectStateId.Position, OnPositinSync);
        }
        
        private void OnPositinSync(float x, float z)
        {
            // Only x and z travel in a Position block, so the height is fixed at 3.4.
            transform.position = new Vector3(x, 3.4f, z);
        }
    }
}
