// Stands in for the Photon cloud: a plain relay on loopback that the Photon stand-in's online mode talks to.
// It keeps rooms by name with their players (numbered from 1 in the order they come, the lowest one the master
// client) and hands on what a player sends to the others or to the master client, stamped with the sender and
// the relay's clock. Instantiations are kept in the room's cache until destroyed, so a player joining later
// gets them, as Photon's room cache does. What is sent is not read here.
// Setting: PHOTON_RELAY_ADDRESS (host:port to listen on, default 127.0.0.1:5055).
//
// Frames both ways: a 4-byte little-endian length, then the body, whose first byte is the operation.
//   player -> relay   1 CreateRoom(name)   2 JoinRoom(name)   3 Send(target 0 others | 1 master, cache 0 | 1 add | 2 remove, key, payload...)
//   relay -> player   1 Joined(created, actor, master, actors[])   2 Failed(create, code, message)
//                     3 PlayerJoined(actor)   4 PlayerLeft(actor, master)   5 Event(sender, time, payload...)
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

var address = Environment.GetEnvironmentVariable("PHOTON_RELAY_ADDRESS") is { Length: > 0 } a ? a : "127.0.0.1:5055";
var listener = new TcpListener(IPEndPoint.Parse(address));
listener.Start();
Console.WriteLine($"photon relay: listening on {address}");
var clock = Stopwatch.StartNew();
var rooms = new Dictionary<string, Room>();
var gate = new object();

while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    client.NoDelay = true;
    var player = new Player(client.GetStream());
    _ = Task.Run(() => Serve(player));
}

void Serve(Player player)
{
    try
    {
        var reader = new BinaryReader(player.Stream);
        while (true)
        {
            var body = reader.ReadBytes(reader.ReadInt32());
            lock (gate) Handle(player, new BinaryReader(new MemoryStream(body)), body);
        }
    }
    catch (Exception e) when (e is IOException or EndOfStreamException or ObjectDisposedException) { }
    lock (gate) Leave(player);
    player.Stream.Dispose();
}

void Handle(Player player, BinaryReader body, byte[] bytes)
{
    switch (body.ReadByte())
    {
        case 1:
            Enter(player, body.ReadString(), create: true);
            break;
        case 2:
            Enter(player, body.ReadString(), create: false);
            break;
        case 3:
            var room = player.Room;
            if (room == null) return;
            var (target, cache, key) = (body.ReadByte(), body.ReadByte(), body.ReadInt32());
            var payload = bytes[(int)body.BaseStream.Position..];
            var evt = Frame(w => { w.Write((byte)5); w.Write(player.Actor); w.Write(clock.Elapsed.TotalSeconds); w.Write(payload); });
            if (cache == 1) room.Cache.Add((key, evt));
            if (cache == 2) room.Cache.RemoveAll(c => c.Key == key);
            foreach (var other in room.Players.Where(p => p != player && (target == 0 || p == room.Master)))
                other.Send(evt);
            break;
    }
}

void Enter(Player player, string name, bool create)
{
    rooms.TryGetValue(name, out var room);
    if (player.Room != null || create == (room != null))
    {
        // Photon's codes: 32766 a game with that name exists, 32758 no game has that name.
        var (code, message) = create ? ((short)32766, "A game with the specified id already exist.") : ((short)32758, "Game does not exist");
        player.Send(Frame(w => { w.Write((byte)2); w.Write(create); w.Write(code); w.Write(message); }));
        return;
    }
    room ??= rooms[name] = new Room(name);
    player.Room = room;
    player.Actor = ++room.LastActor;
    room.Players.Add(player);
    Console.WriteLine($"photon relay: player {player.Actor} {(create ? "created" : "joined")} room {name} ({room.Players.Count} in it)");
    player.Send(Frame(w =>
    {
        w.Write((byte)1); w.Write(create); w.Write(player.Actor); w.Write(room.Master!.Actor);
        w.Write(room.Players.Count);
        foreach (var p in room.Players) w.Write(p.Actor);
    }));
    foreach (var (_, cached) in room.Cache) player.Send(cached);
    var joined = Frame(w => { w.Write((byte)3); w.Write(player.Actor); });
    foreach (var other in room.Players.Where(p => p != player)) other.Send(joined);
}

void Leave(Player player)
{
    var room = player.Room;
    if (room == null) return;
    room.Players.Remove(player);
    Console.WriteLine($"photon relay: player {player.Actor} left room {room.Name} ({room.Players.Count} in it)");
    if (room.Players.Count == 0)
    {
        rooms.Remove(room.Name);
        return;
    }
    var left = Frame(w => { w.Write((byte)4); w.Write(player.Actor); w.Write(room.Master!.Actor); });
    foreach (var other in room.Players) other.Send(left);
}

static byte[] Frame(Action<BinaryWriter> write)
{
    var body = new MemoryStream();
    var w = new BinaryWriter(body);
    w.Write(0);
    write(w);
    w.Seek(0, SeekOrigin.Begin);
    w.Write((int)body.Length - 4);
    return body.ToArray();
}

class Room(string name)
{
    public readonly string Name = name;
    public readonly List<Player> Players = new();
    public readonly List<(int Key, byte[] Frame)> Cache = new();
    public int LastActor;

    /// <summary>The player longest in the room, as Photon picks the next master client.</summary>
    public Player? Master => Players.MinBy(p => p.Actor);
}

class Player(NetworkStream stream)
{
    public readonly NetworkStream Stream = stream;
    public Room? Room;
    public int Actor;

    /// <summary>A player whose connection broke is dropped by its own reader.</summary>
    public void Send(byte[] frame)
    {
        try { Stream.Write(frame); }
        catch (Exception e) when (e is IOException or ObjectDisposedException) { }
    }
}
