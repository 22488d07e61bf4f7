// Stand-in for the game's servers, on 127.0.0.1:
// - the room server of the networking library: rooms by name with properties, max players, open
//   flag and game version; players with IDs and properties; the master is the lowest ID. It relays
//   events and keeps cached instantiations for players who join later. It does not look into what
//   it relays.
// - the config web server: answers any GET for a path ending in /cfg.json with cfg.json. Point the
//   game's config address at it with the standard proxy setting (http_proxy=http://127.0.0.1:PORT).
// Usage: Server [roomPort=5055] [configPort=8080]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public static class Program
{
    public static void Main(string[] args)
    {
        int roomPort = args.Length > 0 ? int.Parse(args[0]) : 5055;
        int configPort = args.Length > 1 ? int.Parse(args[1]) : 8080;
        RoomServer.Start(roomPort);
        ConfigServer.Start(configPort, Path.Combine(AppContext.BaseDirectory, "cfg.json"));
        Console.WriteLine("room server on 127.0.0.1:" + roomPort + ", config server on 127.0.0.1:" + configPort);
        Thread.Sleep(Timeout.Infinite);
    }
}

public static class ConfigServer
{
    /// <summary>Starts serving; port 0 picks a free one. Returns the port.</summary>
    public static int Start(int port, string configFile)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                TcpClient c = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Answer(c, configFile));
            }
        });
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    static void Answer(TcpClient c, string configFile)
    {
        using (c)
        {
            NetworkStream s = c.GetStream();
            var reader = new StreamReader(s, Encoding.ASCII);
            string[] request = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            string path = request.Length > 1 ? request[1] : "";
            if (Uri.TryCreate(path, UriKind.Absolute, out Uri uri)) path = uri.AbsolutePath;
            bool found = request[0] == "GET" && path.EndsWith("/cfg.json") && File.Exists(configFile);
            byte[] body = found ? File.ReadAllBytes(configFile) : Encoding.ASCII.GetBytes("not found");
            Console.WriteLine("[config] GET " + path + (found ? " 200" : " 404"));
            byte[] head = Encoding.ASCII.GetBytes((found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") +
                "\r\nContent-Type: application/json\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
            s.Write(head);
            s.Write(body);
        }
    }
}

public static class RoomServer
{
    class Player
    {
        public int Id;
        public string Version = "", Nick = "";
        public byte[] Props = Blob();
        public Room Room;
        public Stream Stream;
    }

    class Cached
    {
        public int ViewId, Creator;
        public bool SceneObject;
        public byte[] Frame;
    }

    class Room
    {
        public string Name, Version, Level = "";
        public byte MaxPlayers;
        public bool IsOpen;
        public byte[] Props;
        public int NextId = 1;
        public readonly List<Player> Players = new List<Player>();
        public readonly List<Cached> Cache = new List<Cached>();
        public int Master => Players.Count == 0 ? 0 : Players.Min(p => p.Id);
        public bool Full => MaxPlayers > 0 && Players.Count >= MaxPlayers;
    }

    static readonly object gate = new object();
    static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();

    /// <summary>Starts listening; port 0 picks a free one. Returns the port.</summary>
    public static int Start(int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                TcpClient c = await listener.AcceptTcpClientAsync();
                c.NoDelay = true;
                _ = Task.Run(() => Serve(c));
            }
        });
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    static byte[] Blob() => new byte[] { (byte)'h', 0, 0, 0, 0 };

    static void Serve(TcpClient c)
    {
        var me = new Player { Stream = c.GetStream() };
        var reader = new BinaryReader(me.Stream);
        try
        {
            while (true)
            {
                var r = new BinaryReader(new MemoryStream(reader.ReadBytes(reader.ReadInt32())));
                lock (gate) Handle(me, r);
            }
        }
        catch (Exception) { }
        lock (gate) Leave(me);
        c.Close();
    }

    static void Handle(Player me, BinaryReader r)
    {
        switch (r.ReadByte())
        {
            case 1: me.Version = r.ReadString(); break;
            case 2: Join(me, r); break;
            case 4:
                me.Props = ReadBlob(r);
                if (me.Room != null) Broadcast(me.Room, me, Frame(w => { w.Write((byte)14); w.Write(me.Id); WriteBlob(w, me.Props); }));
                break;
            case 5:
                byte target = r.ReadByte(), cache = r.ReadByte();
                int viewId = r.ReadInt32();
                bool sceneObject = r.ReadBoolean();
                byte[] payload = ReadBlob(r);
                Room room = me.Room;
                if (room == null) break;
                byte[] frame = Frame(w => { w.Write((byte)15); w.Write(me.Id); WriteBlob(w, payload); });
                if (cache == 1) room.Cache.Add(new Cached { ViewId = viewId, Creator = me.Id, SceneObject = sceneObject, Frame = frame });
                if (cache == 2) room.Cache.RemoveAll(x => x.ViewId == viewId);
                if (target == 1) Write(room.Players.First(p => p.Id == room.Master), frame);
                else Broadcast(room, me, frame);
                break;
            case 6:
                if (me.Room == null) break;
                me.Room.Level = r.ReadString();
                Broadcast(me.Room, me, Frame(w => { w.Write((byte)16); w.Write(me.Room.Level); }));
                break;
        }
    }

    static void Join(Player me, BinaryReader r)
    {
        byte kind = r.ReadByte();
        string name = r.ReadString();
        byte maxPlayers = r.ReadByte();
        bool isOpen = r.ReadBoolean();
        byte[] roomProps = ReadBlob(r);
        me.Nick = r.ReadString();
        me.Props = ReadBlob(r);
        Room room = null;
        // Only random matching checks the game version; a name lookup finds a room of any version,
        // and a name taken in one version blocks it in all, whereas Photon keeps each app
        // version's rooms apart.
        if (kind == 0)
            room = rooms.Values.FirstOrDefault(x => x.Version == me.Version && x.IsOpen && !x.Full && (maxPlayers == 0 || x.MaxPlayers == maxPlayers));
        else if (name.Length > 0)
            rooms.TryGetValue(name, out room);
        if (room != null && kind == 1) { Fail(me, kind, 32766, "A game with that name exists already"); return; }
        // Full and closed rooms both give 32765; Photon answers 32764 for a closed room.
        if (room != null && (!room.IsOpen || room.Full)) { Fail(me, kind, 32765, "The game is full or closed"); return; }
        if (room == null)
        {
            if (kind == 0) { Fail(me, kind, 32760, "No match found"); return; }
            if (name.Length == 0) name = Guid.NewGuid().ToString("N");
            rooms[name] = room = new Room { Name = name, Version = me.Version, MaxPlayers = maxPlayers, IsOpen = isOpen, Props = roomProps };
        }
        me.Id = room.NextId++;
        me.Room = room;
        Broadcast(room, me, Frame(w => { w.Write((byte)12); w.Write(me.Id); w.Write(me.Nick); WriteBlob(w, me.Props); }));
        room.Players.Add(me);
        Console.WriteLine("[room] " + me.Nick + " joined " + room.Name + " as #" + me.Id + " (" + room.Players.Count + " players)");
        Write(me, Frame(w =>
        {
            w.Write((byte)10); w.Write(me.Id); w.Write(room.Name); w.Write(room.MaxPlayers); w.Write(room.IsOpen); w.Write(room.Level);
            WriteBlob(w, room.Props); w.Write(room.Master); w.Write(room.Players.Count);
            foreach (Player p in room.Players) { w.Write(p.Id); w.Write(p.Nick); WriteBlob(w, p.Props); }
        }));
        foreach (Cached cached in room.Cache) Write(me, cached.Frame);
    }

    static void Fail(Player me, byte kind, short code, string message)
    {
        Write(me, Frame(w => { w.Write((byte)11); w.Write(kind); w.Write(code); w.Write(message); }));
    }

    static void Leave(Player me)
    {
        Room room = me.Room;
        if (room == null) return;
        room.Players.Remove(me);
        room.Cache.RemoveAll(x => x.Creator == me.Id && !x.SceneObject);
        Console.WriteLine("[room] #" + me.Id + " left " + room.Name + " (" + room.Players.Count + " players)");
        if (room.Players.Count == 0) { rooms.Remove(room.Name); return; }
        Broadcast(room, me, Frame(w => { w.Write((byte)13); w.Write(me.Id); w.Write(room.Master); }));
    }

    static void Broadcast(Room room, Player except, byte[] frame)
    {
        foreach (Player p in room.Players)
            if (p != except) Write(p, frame);
    }

    static void Write(Player p, byte[] frame)
    {
        try { p.Stream.Write(frame); }
        catch (Exception) { }
    }

    static byte[] Frame(Action<BinaryWriter> write)
    {
        var body = new MemoryStream();
        write(new BinaryWriter(body));
        var frame = new MemoryStream();
        var w = new BinaryWriter(frame);
        w.Write((int)body.Length);
        w.Write(body.ToArray());
        return frame.ToArray();
    }

    static byte[] ReadBlob(BinaryReader r) => r.ReadBytes(r.ReadInt32());

    static void WriteBlob(BinaryWriter w, byte[] blob)
    {
        w.Write(blob.Length);
        w.Write(blob);
    }
}
