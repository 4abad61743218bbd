// Stand-in for Photon PUN classic's PhotonNetwork: the game's entry to the network. The network side
// sits behind IPhotonPeer: offline mode (OfflinePeer), or online mode (OnlinePeer, made the Peer by
// ConnectUsingSettings), which talks to the Photon cloud's stand-in, stubs/PhotonRelay.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static class PhotonNetwork
{
    /// <summary>The network side in use: an OfflinePeer in offline mode, an OnlinePeer online, null when disconnected.</summary>
    internal static IPhotonPeer Peer;

    /// <summary>This program's player; the room numbers it (1 offline).</summary>
    internal static readonly PhotonPlayer LocalPlayer = new PhotonPlayer(1);

    /// <summary>ViewIDs handed out by this player: player n gives n * 1000 + 1, + 2... as PUN does.</summary>
    internal static int LastViewId;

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

    /// <summary>
    /// Online mode: connects to the relay at PHOTON_RELAY_ADDRESS (default 127.0.0.1:5055) and raises
    /// OnConnectedToMaster once there, or OnDisconnectedFromPhoton if it can't be reached.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (Peer != null)
        {
            Debug.LogWarning("PhotonNetwork.ConnectUsingSettings: already connected");
            return false;
        }
        Peer = new OnlinePeer();
        Peer.Connect(gameVersion);
        return true;
    }

    /// <summary>Leaves the room and the network side; callbacks not yet delivered are dropped.</summary>
    public static void Disconnect()
    {
        if (Peer == null) return;
        Peer.Disconnect();
        Peer = null;
        room = null;
        LocalPlayer.ID = 1;
        Callbacks.Clear();
    }

    public static bool CreateRoom(string roomName) => CreateRoom(roomName, new RoomOptions(), TypedLobby.Default);

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) =>
        Peer != null && Peer.CreateRoom(roomName, roomOptions, typedLobby);

    public static bool JoinRoom(string roomName) => Peer != null && Peer.JoinRoom(roomName);

    /// <summary>
    /// Loads the prefab of that name from Resources and instantiates it here and for the other players;
    /// its PhotonViews get fresh viewIDs and the local player as owner.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        var prefab = Prefab(prefabName);
        if (prefab == null) return null;
        var viewIds = prefab.GetComponentsInChildren<PhotonView>(true).Select(_ => LocalPlayer.ID * 1000 + ++LastViewId).ToArray();
        var instance = Spawn(prefab, position, rotation, viewIds, LocalPlayer);
        Peer?.Instantiate(prefabName, position, rotation, viewIds);
        return instance;
    }

    internal static GameObject Prefab(string prefabName)
    {
        var prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null) Debug.LogError("PhotonNetwork.Instantiate: no prefab " + prefabName + " in Resources");
        return prefab;
    }

    /// <summary>
    /// Copies the prefab with these viewIDs. As PUN does, the prefab's views hold them while it is copied,
    /// so that the copy's Awake already sees its own.
    /// </summary>
    internal static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, int[] viewIds, PhotonPlayer owner)
    {
        var views = prefab.GetComponentsInChildren<PhotonView>(true);
        for (var i = 0; i < views.Length; i++) views[i].viewID = viewIds[i];
        var instance = Object.Instantiate(prefab, position, rotation);
        foreach (var view in views) view.viewID = 0;
        foreach (var view in instance.GetComponentsInChildren<PhotonView>(true)) view.Owner = owner;
        return instance;
    }

    /// <summary>Destroys the object here and for the other players.</summary>
    public static void Destroy(GameObject targetGo)
    {
        var view = targetGo.GetComponent<PhotonView>();
        if (view != null) Peer?.Destroy(view);
        Object.Destroy(targetGo);
    }

    /// <summary>
    /// Raises a callback on every PunBehaviour of the scene as PUN does: on the frame loop, never
    /// inside the call that caused it.
    /// </summary>
    internal static void Raise(Action<Photon.PunBehaviour> callback) => Callbacks.Post(() => RaiseNow(callback));

    /// <summary>Raises a callback on every PunBehaviour at once: for a network side already on the frame loop.</summary>
    internal static void RaiseNow(Action<Photon.PunBehaviour> callback)
    {
        foreach (var b in Object.FindObjectsOfType<Photon.PunBehaviour>()) callback(b);
    }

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

    /// <summary>Has the other players make the same instance, with the same viewIDs.</summary>
    void Instantiate(string prefabName, Vector3 position, Quaternion rotation, int[] viewIds);

    /// <summary>Has the other players destroy the view's object.</summary>
    void Destroy(PhotonView view);

    /// <summary>Tells the other players the view's new owner.</summary>
    void TransferOwnership(PhotonView view);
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

    // There are no other players to tell.
    public void Instantiate(string prefabName, Vector3 position, Quaternion rotation, int[] viewIds) { }

    public void Destroy(PhotonView view) { }

    public void TransferOwnership(PhotonView view) { }
}
