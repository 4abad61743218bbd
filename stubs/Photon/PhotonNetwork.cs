// Stand-in for Photon PUN classic's PhotonNetwork: the game's entry to the network. The network side
// sits behind IPhotonPeer: offline mode (OfflinePeer) is all there is here; an online transport is
// meant to implement IPhotonPeer too and be made the Peer by ConnectUsingSettings.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static class PhotonNetwork
{
    /// <summary>The network side in use: an OfflinePeer in offline mode, null when disconnected.</summary>
    internal static IPhotonPeer Peer;

    internal static readonly PhotonPlayer LocalPlayer = new PhotonPlayer(1);

    private static int _lastViewId = 1000;

    /// <summary>
    /// Switched on, the network side is a local one and every PunBehaviour gets OnConnectedToMaster;
    /// switched off, it is left without a callback.
    /// </summary>
    public static bool offlineMode
    {
        get => Peer is OfflinePeer;
        set
        {
            if (value == offlineMode) return;
            if (!value) { Disconnect(); return; }
            Peer = new OfflinePeer();
            Peer.Connect(null);
        }
    }

    public static ConnectionState connectionState => Peer?.State ?? ConnectionState.Disconnected;

    public static Room room { get; internal set; }

    public static PhotonPlayer[] otherPlayers =>
        room == null ? new PhotonPlayer[0] : room.Players.Where(p => p != LocalPlayer).ToArray();

    /// <summary>Online mode: not in this stand-in (there is no Photon cloud here), so it fails.</summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        Debug.LogError("PhotonNetwork: online mode is not available here; use offline mode");
        return false;
    }

    /// <summary>Leaves the room and the network side; callbacks not yet delivered are dropped.</summary>
    public static void Disconnect()
    {
        if (Peer == null) return;
        Peer.Disconnect();
        Peer = null;
        room = null;
        Callbacks.Clear();
    }

    public static bool CreateRoom(string roomName) => CreateRoom(roomName, new RoomOptions(), TypedLobby.Default);

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) =>
        Peer != null && Peer.CreateRoom(roomName, roomOptions, typedLobby);

    public static bool JoinRoom(string roomName) => Peer != null && Peer.JoinRoom(roomName);

    /// <summary>
    /// Loads the prefab of that name from Resources and instantiates it; its PhotonViews get fresh
    /// viewIDs and the local player as owner.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        var prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate: no prefab " + prefabName + " in Resources");
            return null;
        }
        var instance = Object.Instantiate(prefab, position, rotation);
        foreach (var view in instance.GetComponentsInChildren<PhotonView>(true))
        {
            view.viewID = ++_lastViewId;
            view.Owner = LocalPlayer;
        }
        return instance;
    }

    public static void Destroy(GameObject targetGo) => Object.Destroy(targetGo);

    /// <summary>
    /// Raises a callback on every PunBehaviour of the scene as PUN does: on the frame loop, never
    /// inside the call that caused it.
    /// </summary>
    internal static void Raise(Action<Photon.PunBehaviour> callback) =>
        Callbacks.Post(() => { foreach (var b in Object.FindObjectsOfType<Photon.PunBehaviour>()) callback(b); });

    private static FrameCallbacks Callbacks => FrameCallbacks.Of("PhotonMono");
}

/// <summary>The network side of PhotonNetwork: connecting, rooms and the delivery of RPCs.</summary>
internal interface IPhotonPeer
{
    ConnectionState State { get; }

    /// <summary>Raises OnConnectedToMaster once connected.</summary>
    void Connect(string gameVersion);

    void Disconnect();

    /// <summary>Raises OnCreatedRoom and OnJoinedRoom once the room is made.</summary>
    bool CreateRoom(string roomName, RoomOptions options, TypedLobby lobby);

    /// <summary>Raises OnJoinedRoom, or OnPhotonJoinRoomFailed.</summary>
    bool JoinRoom(string roomName);

    /// <summary>Runs the RPC on the view of each targeted player.</summary>
    void RPC(PhotonView view, string methodName, PhotonTargets target, object[] parameters);
}

/// <summary>
/// Offline mode: one player, alone in any room it creates or joins. RPCs for All or the master client
/// (which it is) run here at once; RPCs for the others reach no one.
/// </summary>
internal class OfflinePeer : IPhotonPeer
{
    public ConnectionState State => ConnectionState.Connected;

    public void Connect(string gameVersion) => PhotonNetwork.Raise(b => b.OnConnectedToMaster());

    // Leaving offline mode raises nothing.
    public void Disconnect() { }

    public bool CreateRoom(string roomName, RoomOptions options, TypedLobby lobby)
    {
        Enter();
        PhotonNetwork.Raise(b => b.OnCreatedRoom());
        PhotonNetwork.Raise(b => b.OnJoinedRoom());
        return true;
    }

    public bool JoinRoom(string roomName)
    {
        Enter();
        PhotonNetwork.Raise(b => b.OnJoinedRoom());
        return true;
    }

    private static void Enter()
    {
        PhotonNetwork.room = new Room();
        PhotonNetwork.room.Players.Add(PhotonNetwork.LocalPlayer);
    }

    public void RPC(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
    {
        if (target != PhotonTargets.Others) view.ExecuteRpc(methodName, parameters);
    }
}
