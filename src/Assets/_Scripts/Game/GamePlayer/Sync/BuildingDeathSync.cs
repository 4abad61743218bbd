/*
 * When a death is synced, hides the building's normal model and shows its destruction object. Init
 * registers OnDeathSync for IsDeath on the object's PlayerDataHandler.
 */
using UnityEngine;
using Assets._Scripts.All.Abstract.Interfaces;

namespace Assets._Scripts.Game.GamePlayer.Sync
{
    class BuildingDeathSync : MonoBehaviour, IPlayerComponent, IInitializable
    {
        public GameObject obj_normal_destroy;
        public GameObject obj_explosion_destroy;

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
            playerDataHandler.RegistrateEvent(ObjectStateId.IsDeath, OnDeathSync);
        }

        private void OnDeathSync(bool isDeath)
        {
            // Only a death swaps the models; a false flag leaves the building as it stands.
            if (!isDeath) return;
            obj_normal_destroy.SetActive(false);
            obj_explosion_destroy.SetActive(true);
            // Unparenting leaves the explosion object on its own in the scene, so it no longer
            // moves or deactivates with the building.
            obj_explosion_destroy.transform.parent = null;
        }
    }
}
