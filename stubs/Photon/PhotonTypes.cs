// Stand-in for Photon PUN classic's small types: PunRPC, IPunObservable, PhotonStream,
// PhotonMessageInfo, PhotonTargets, PhotonPlayer, Room, RoomOptions, TypedLobby, ConnectionState.
using System;
using System.Collections.Generic;

/// <summary>Marks a method that PhotonView.RPC may call by name.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

/// <summary>A component whose state a PhotonView sends to and receives from the other players.</summary>
public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

/// <summary>The values of one state update: written in order by the owner, read in that order by the others.</summary>
public class PhotonStream
{
    private readonly List<object> _values;
    private int _next;

    internal PhotonStream(bool isWriting, List<object> values)
    {
        this.isWriting = isWriting;
        _values = values;
    }

    public bool isWriting { get; }

    public void SendNext(object value) => _values.Add(value);

    public object ReceiveNext() => _values[_next++];
}

public struct PhotonMessageInfo
{
    /// <summary>The network time (seconds) at which the message was sent.</summary>
    public readonly double timestamp;

    internal PhotonMessageInfo(double timestamp) { this.timestamp = timestamp; }
}

/// <summary>Who runs an RPC.</summary>
public enum PhotonTargets { All, Others, MasterClient }

/// <summary>A player in the room, known by the number the room gave it.</summary>
public class PhotonPlayer
{
    internal int ID;

    internal PhotonPlayer(int id) { ID = id; }
}

public class Room
{
    internal readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();

    /// <summary>The player who runs the scene's objects: the room's creator.</summary>
    internal PhotonPlayer MasterClient;

    public int PlayerCount => Players.Count;
}

public class RoomOptions
{
    public bool IsOpen = true;
    public bool IsVisible = true;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public enum ConnectionState { Disconnected, Connected }
