/*
 * Stops the object's EffectController when a death is synced. Init registers for IsDeath and
 * caches the controller, and RequireComponent makes Unity add an EffectController alongside this
 * component.
 */
using UnityEngine;
using Assets._Scripts.All.Abstract.Interfaces;

namespace Assets._Scripts.Game.GamePlayer.Sync
{
    [AddComponentMenu("PlayerObject/Sync/EffectControllerSync")]

    [RequireComponent(typeof(EffectController))]
    class EffectControllerSync : MonoBehaviour, IPlayerComponent, IInitializable
    {
        private EffectController EffectController;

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
            EffectController = GetComponent<EffectController>();
        }

        private void OnDeathSync(bool isDeath)
        {
            // A false flag does nothing, so effects are not restarted on revival.
            if (isDeath)
            {
                EffectController.Stop();
            }
        }
    }
}
