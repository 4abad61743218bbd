// Stand-in for Photon PUN classic's online mode, its connection to the Photon cloud: the network side that
// ConnectUsingSettings makes. It talks to the cloud's stand-in, stubs/PhotonRelay (whose file describes the
// frames), at PHOTON_RELAY_ADDRESS (default 127.0.0.1:5055). A background thread only reads; what arrives is
// handled in order on the frame loop by a hidden PhotonHandler, never inside the game's own calls: callbacks,
// RPCs run by name, instantiations with the sender's viewIDs, destroys, ownership and the state stream. The
// handler also sends OnPhotonSerializeView of the observed components (the IPunObservable ones on a view's
// object) of the views this player controls, SendRate times a second while another player is in the room.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

internal class OnlinePeer : IPhotonPeer
{
    /// <summary>State updates a second, PUN's default sendRateOnSerialize.</summary>
    private const float SendRate = 10f;

    // What a player sends the others, inside the relay's Send; the relay does not read it.
    private const byte Rpc = 1, Instantiated = 2, Destroyed = 3, Serialized = 4, Ownership = 5;

    // Frames from the relay; an empty one says the connection is made, null that it is lost.
    private readonly ConcurrentQueue<byte[]> _incoming = new ConcurrentQueue<byte[]>();
    private readonly TcpClient _client = new TcpClient { NoDelay = true };
    private NetworkStream _stream;
    private GameObject _handler;
    private float _nextSend;

    public ConnectionState State { get; private set; }

    /// <summary>
    /// The gameVersion argument is ignored here, unlike PUN's ConnectUsingSettings, which joins it
    /// with the PUN version so that only clients of the same version meet.
    /// </summary>
    public void Connect(string gameVersion)
    {
        var address = Environment.GetEnvironmentVariable("PHOTON_RELAY_ADDRESS");
        if (string.IsNullOrEmpty(address)) address = "127.0.0.1:5055";
        var colon = address.LastIndexOf(':');
        _handler = new GameObject("PhotonHandler");
        Object.DontDestroyOnLoad(_handler);
        _handler.AddComponent<PhotonHandler>().Peer = this;
        new Thread(() => Read(address.Substring(0, colon), int.Parse(address.Substring(colon + 1)))) { IsBackground = true }.Start();
    }

    private void Read(string host, int port)
    {
        try
        {
            _client.Connect(host, port);
            _stream = _client.GetStream();
            _incoming.Enqueue(new byte[0]);
            var reader = new BinaryReader(_stream);
            while (true)
            {
                var length = reader.ReadInt32();
                var frame = reader.ReadBytes(length);
                if (frame.Length < length) break;
                _incoming.Enqueue(frame);
            }
        }
        catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) { }
        _incoming.Enqueue(null);
    }

    public void Disconnect()
    {
        State = ConnectionState.Disconnected;
        _client.Close();
        Object.Destroy(_handler);
    }

    /// <summary>
    /// Only the room's name reaches the relay: the RoomOptions and lobby are ignored, whereas PUN
    /// sends the room's options, such as IsOpen, IsVisible and MaxPlayers, to the server with the
    /// create request.
    /// </summary>
    public bool CreateRoom(string roomName, RoomOptions options, TypedLobby lobby) => Send(1, w => w.Write(roomName));

    public bool JoinRoom(string roomName) => Send(2, w => w.Write(roomName));

    /// <summary>All runs it here at once and on the others; the master client's runs where the master is.</summary>
    public void RPC(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
    {
        if (PhotonNetwork.room == null)
        {
            Debug.LogError("RPC " + methodName + " not sent: not in a room");
            return;
        }
        var here = target == PhotonTargets.All || target == PhotonTargets.MasterClient && IsMaster;
        if (target != PhotonTargets.MasterClient || !IsMaster)
            SendOn(target == PhotonTargets.MasterClient ? (byte)1 : (byte)0, 0, 0, w =>
            {
                w.Write(Rpc);
                w.Write(view.viewID);
                w.Write(methodName);
                WriteValues(w, parameters);
            });
        if (here) view.ExecuteRpc(methodName, parameters);
    }

    // Kept in the room's cache, so that a player who joins later makes it too.
    public void Instantiate(string prefabName, Vector3 position, Quaternion rotation, int[] viewIds) =>
        SendOn(0, 1, viewIds.FirstOrDefault(), w =>
        {
            w.Write(Instantiated);
            w.Write(prefabName);
            foreach (var f in new[] { position.x, position.y, position.z, rotation.x, rotation.y, rotation.z, rotation.w }) w.Write(f);
            w.Write(viewIds.Length);
            foreach (var id in viewIds) w.Write(id);
        });

    public void Destroy(PhotonView view) => SendOn(0, 2, view.viewID, w => { w.Write(Destroyed); w.Write(view.viewID); });

    public void TransferOwnership(PhotonView view) =>
        SendOn(0, 0, 0, w => { w.Write(Ownership); w.Write(view.viewID); w.Write(view.Owner?.ID ?? 0); });

    private static bool IsMaster => PhotonNetwork.room.MasterClient == PhotonNetwork.LocalPlayer;

    private bool SendOn(byte target, byte cache, int key, Action<BinaryWriter> payload) =>
        Send(3, w => { w.Write(target); w.Write(cache); w.Write(key); payload(w); });

    private bool Send(byte operation, Action<BinaryWriter> write)
    {
        if (State != ConnectionState.Connected) return false;
        var body = new MemoryStream();
        var w = new BinaryWriter(body);
        w.Write(0);
        w.Write(operation);
        write(w);
        w.Seek(0, SeekOrigin.Begin);
        w.Write((int)body.Length - 4);
        try { _stream.Write(body.GetBuffer(), 0, (int)body.Length); }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException) { return false; }
        return true;
    }

    /// <summary>Once a frame: what arrived, in order, then the state stream when it is due.</summary>
    internal void Service()
    {
        while (PhotonNetwork.Peer == this && _incoming.TryDequeue(out var frame))
        {
            try { Handle(frame); }
            catch (Exception e) { Debug.LogException(e); }
        }
        if (PhotonNetwork.Peer == this) SendState();
    }

    private void Handle(byte[] frame)
    {
        if (frame == null)
        {
            // When the connection is lost or can't be made, only OnDisconnectedFromPhoton is
            // raised here; PUN first raises OnConnectionFail or OnFailedToConnectToPhoton with a
            // DisconnectCause.
            PhotonNetwork.Disconnect();
            PhotonNetwork.RaiseNow(b => b.OnDisconnectedFromPhoton());
            return;
        }
        if (frame.Length == 0)
        {
            State = ConnectionState.Connected;
            PhotonNetwork.RaiseNow(b => b.OnConnectedToMaster());
            return;
        }
        var r = new BinaryReader(new MemoryStream(frame));
        var room = PhotonNetwork.room;
        switch (r.ReadByte())
        {
            case 1:
                Joined(r);
                break;
            case 2:
                var create = r.ReadBoolean();
                var codeAndMsg = new object[] { r.ReadInt16(), r.ReadString() };
                // A failed CreateRoom only logs an error in this stub; PUN raises
                // OnPhotonCreateRoomFailed with the code and message.
                if (create) Debug.LogError("PhotonNetwork.CreateRoom failed: " + codeAndMsg[1]);
                else PhotonNetwork.RaiseNow(b => b.OnPhotonJoinRoomFailed(codeAndMsg));
                break;
            case 3:
                var newPlayer = new PhotonPlayer(r.ReadInt32());
                room.Players.Add(newPlayer);
                PhotonNetwork.RaiseNow(b => b.OnPhotonPlayerConnected(newPlayer));
                break;
            case 4:
                var gone = Player(r.ReadInt32());
                room.Players.Remove(gone);
                room.MasterClient = Player(r.ReadInt32());
                PhotonNetwork.RaiseNow(b => b.OnPhotonPlayerDisconnected(gone));
                break;
            case 5:
                Event(Player(r.ReadInt32()), r.ReadDouble(), r);
                break;
        }
    }

    private static void Joined(BinaryReader r)
    {
        var created = r.ReadBoolean();
        PhotonNetwork.LocalPlayer.ID = r.ReadInt32();
        var master = r.ReadInt32();
        var room = new Room();
        for (int i = 0, count = r.ReadInt32(); i < count; i++)
        {
            var id = r.ReadInt32();
            room.Players.Add(id == PhotonNetwork.LocalPlayer.ID ? PhotonNetwork.LocalPlayer : new PhotonPlayer(id));
        }
        room.MasterClient = room.Players.First(p => p.ID == master);
        PhotonNetwork.room = room;
        PhotonNetwork.LastViewId = 0;
        if (created) PhotonNetwork.RaiseNow(b => b.OnCreatedRoom());
        PhotonNetwork.RaiseNow(b => b.OnJoinedRoom());
    }

    private static PhotonPlayer Player(int id) => PhotonNetwork.room.Players.FirstOrDefault(p => p.ID == id);

    private static void Event(PhotonPlayer sender, double time, BinaryReader r)
    {
        var kind = r.ReadByte();
        if (kind == Instantiated)
        {
            var prefab = PhotonNetwork.Prefab(r.ReadString());
            var f = Enumerable.Range(0, 7).Select(_ => r.ReadSingle()).ToArray();
            var viewIds = new int[r.ReadInt32()];
            for (var i = 0; i < viewIds.Length; i++) viewIds[i] = r.ReadInt32();
            if (prefab != null) PhotonNetwork.Spawn(prefab, new Vector3(f[0], f[1], f[2]), new Quaternion(f[3], f[4], f[5], f[6]), viewIds, sender);
            return;
        }
        var viewId = r.ReadInt32();
        var view = Object.FindObjectsOfType<PhotonView>().FirstOrDefault(v => v.viewID == viewId);
        if (view == null)
        {
            Debug.LogWarning("PhotonNetwork: received a message for viewID " + viewId + ", which does not exist here");
            return;
        }
        switch (kind)
        {
            case Rpc:
                view.ExecuteRpc(r.ReadString(), ReadValues(r).ToArray());
                break;
            case Destroyed:
                Object.Destroy(view.gameObject);
                break;
            case Ownership:
                view.Owner = Player(r.ReadInt32());
                break;
            case Serialized:
                var stream = new PhotonStream(false, ReadValues(r));
                foreach (var observed in view.GetComponents<IPunObservable>()) observed.OnPhotonSerializeView(stream, new PhotonMessageInfo(time));
                break;
        }
    }

    private void SendState()
    {
        var room = PhotonNetwork.room;
        if (room == null || room.PlayerCount < 2 || Time.realtimeSinceStartup < _nextSend) return;
        _nextSend = Time.realtimeSinceStartup + 1f / SendRate;
        foreach (var view in Object.FindObjectsOfType<PhotonView>())
        {
            // Every IPunObservable component on the view's object is serialized here; PUN
            // serializes only the components listed in the view's ObservedComponents.
            var observed = view.GetComponents<IPunObservable>();
            if (observed.Length == 0 || (view.Owner ?? room.MasterClient) != PhotonNetwork.LocalPlayer) continue;
            var values = new List<object>();
            var stream = new PhotonStream(true, values);
            foreach (var o in observed) o.OnPhotonSerializeView(stream, new PhotonMessageInfo(Time.realtimeSinceStartup));
            if (values.Count > 0) SendOn(0, 0, 0, w => { w.Write(Serialized); w.Write(view.viewID); WriteValues(w, values); });
        }
    }

    // The values that RPCs and the state stream carry, each with its type, as Photon's protocol keeps them.
    private static void WriteValues(BinaryWriter w, IList<object> values)
    {
        w.Write(values.Count);
        foreach (var value in values)
            switch (value)
            {
                case null: w.Write((byte)0); break;
                case byte b: w.Write((byte)1); w.Write(b); break;
                case bool b: w.Write((byte)2); w.Write(b); break;
                case int i: w.Write((byte)3); w.Write(i); break;
                case float f: w.Write((byte)4); w.Write(f); break;
                case string s: w.Write((byte)5); w.Write(s); break;
                case byte[] a: w.Write((byte)6); w.Write(a.Length); w.Write(a); break;
                case int[] a: w.Write((byte)7); w.Write(a.Length); foreach (var i in a) w.Write(i); break;
                case float[] a: w.Write((byte)8); w.Write(a.Length); foreach (var f in a) w.Write(f); break;
                // PUN's protocol also carries other types, such as Vector3, Quaternion, short,
                // long, double, object arrays and Hashtables; here any type outside these nine
                // throws, and the RPC or state update is not sent.
                default: throw new ArgumentException("PhotonNetwork can't send a " + value.GetType().Name);
            }
    }

    private static List<object> ReadValues(BinaryReader r)
    {
        var values = new List<object>();
        for (int i = 0, count = r.ReadInt32(); i < count; i++)
            switch (r.ReadByte())
            {
                case 0: values.Add(null); break;
                case 1: values.Add(r.ReadByte()); break;
                case 2: values.Add(r.ReadBoolean()); break;
                case 3: values.Add(r.ReadInt32()); break;
                case 4: values.Add(r.ReadSingle()); break;
                case 5: values.Add(r.ReadString()); break;
                case 6: values.Add(r.ReadBytes(r.ReadInt32())); break;
                case 7: values.Add(Enumerable.Range(0, r.ReadInt32()).Select(_ => r.ReadInt32()).ToArray()); break;
                case 8: values.Add(Enumerable.Range(0, r.ReadInt32()).Select(_ => r.ReadSingle()).ToArray()); break;
            }
        return values;
    }
}

/// <summary>PUN's hidden handler object: it services the online connection once a frame.</summary>
internal class PhotonHandler : MonoBehaviour
{
    internal OnlinePeer Peer;

    private void Update() => Peer.Service();
}
