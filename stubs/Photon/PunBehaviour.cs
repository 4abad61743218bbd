// Stand-in for Photon PUN classic's Photon.MonoBehaviour (a Unity MonoBehaviour with its
// photonView) and Photon.PunBehaviour (the virtual callbacks that PhotonNetwork raises).
namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        /// <summary>The PhotonView on this object, null when it has none.</summary>
        public PhotonView photonView => GetComponent<PhotonView>();
    }

    /// <summary>PhotonNetwork raises these on every PunBehaviour of the scene, on the frame loop.</summary>
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToMaster() { }

        public virtual void OnDisconnectedFromPhoton() { }

        public virtual void OnJoinedLobby() { }

        public virtual void OnReceivedRoomListUpdate() { }

        public virtual void OnCreatedRoom() { }

        public virtual void OnJoinedRoom() { }

        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }

        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }

        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
    }
}
