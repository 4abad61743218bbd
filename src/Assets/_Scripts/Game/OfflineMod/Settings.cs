/*
 * Switches Photon into offline mode as soon as this object awakes, before any Start runs.
 */
using Assets._Scripts.All;
using Assets._Scripts.Game;
using UnityEngine;

namespace Assets._Scripts.Game.OfflineMod
{
    public class Settings : MonoBehaviour
    {
        [SerializeField]
        private NetServices _netServices;

        private void Awake()
        {
            PhotonNetwork.offlineMode = true;
        }
    }
}
