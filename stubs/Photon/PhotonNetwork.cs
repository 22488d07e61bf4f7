// Stand-in for the networking library's (PUN classic) PhotonNetwork: offline mode with a local
// room, and online play through the room server stand-in (stubs/Server) over TCP. Messages from
// the server are handled on the main thread, once a frame.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonNetwork
{
    internal const byte EventInstantiate = 1, EventRpc = 2, EventSerialize = 3, EventDestroy = 4;
    /// <summary>The room server, "host:port"; the PHOTON_SERVER environment variable sets it.</summary>
    public static string ServerAddress = Environment.GetEnvironmentVariable("PHOTON_SERVER") ?? "127.0.0.1:5055";
    const float SerializationInterval = 0.1f;

    public static PhotonLogLevel logLevel = PhotonLogLevel.ErrorsOnly;
    public static bool autoJoinLobby, automaticallySyncScene, autoCleanUpPlayerObjects = true;
    public static PhotonPlayer player { get; private set; } = new PhotonPlayer { ID = -1 };
    public static Room room { get; private set; }
    public static ConnectionState connectionState { get; private set; } = ConnectionState.Disconnected;
    public static bool connected => offlineMode || connectionState == ConnectionState.Connected;
    public static bool inRoom => room != null;
    public static bool isMasterClient => offlineMode || (room != null && room.masterClientId == player.ID);
    public static bool isMessageQueueRunning = true;

    internal static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    static readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
    static bool offline, hooked;
    static int lastViewNumber;
    static float nextSerialize;
    static TcpClient client;
    static Stream stream;

    public static bool offlineMode
    {
        get => offline;
        set
        {
            // Unlike PUN classic, which sends OnConnectedToMaster when offline mode is switched
            // on, this setter sends no callback. Scripts hear nothing until they join a room and
            // get OnJoinedRoom.
            if (value == offline) return;
            if (value && connectionState != ConnectionState.Disconnected) { Debug.Log("Can't start offline mode while connected"); return; }
            offline = value;
            room = null;
            player.ID = value ? 1 : -1;
            Hook();
        }
    }

    /// <summary>Forgets every connection and room (tests start from nothing).</summary>
    public static void Reset()
    {
        Close();
        offline = hooked = false;
        room = null;
        player = new PhotonPlayer { ID = -1 };
        views.Clear();
        while (inbox.TryDequeue(out _)) { }
        isMessageQueueRunning = true;
        lastViewNumber = 0;
    }

    static void Hook()
    {
        if (hooked) return;
        hooked = true;
        Host.BeforeFrame += Dispatch;
        Host.AfterFrame += Serialize;
        Host.SceneLoaded += _ => isMessageQueueRunning = true;
    }

    internal static PhotonPlayer FindPlayer(int id)
    {
        if (id == player.ID) return player;
        return room != null && room.players.TryGetValue(id, out PhotonPlayer p) ? p : null;
    }

    // ---- connecting ----

    public static bool ConnectUsingSettings(string gameVersion)
    {
        PlayerPrefs.SetString("PUNCloudBestRegion", (Environment.GetEnvironmentVariable("PHOTON_REGION") ?? "eu"));
        return Connect(gameVersion);
    }

    /// <summary>
    /// The region argument is ignored in this stub, and every connect goes to ServerAddress. PUN
    /// classic connects to the given cloud region.
    /// </summary>
    public static bool ConnectToRegion(CloudRegionCode region, string gameVersion) => Connect(gameVersion);

    static bool Connect(string gameVersion)
    {
        if (offline || connectionState != ConnectionState.Disconnected) return false;
        Hook();
        connectionState = ConnectionState.Connecting;
        string[] parts = ServerAddress.Split(':');
        var tcp = new TcpClient();
        tcp.ConnectAsync(parts[0], int.Parse(parts[1])).ContinueWith(t =>
        {
            if (t.IsFaulted)
            {
                inbox.Enqueue(() =>
                {
                    connectionState = ConnectionState.Disconnected;
                    Host.CallOnAll("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
                });
                return;
            }
            inbox.Enqueue(() =>
            {
                client = tcp;
                stream = tcp.GetStream();
                connectionState = ConnectionState.Connected;
                Send(w => { w.Write((byte)1); w.Write(gameVersion); });
                Task.Run(() => Receive(tcp.GetStream()));
                Host.CallOnAll("OnConnectedToMaster");
            });
        });
        return true;
    }

    static void Receive(Stream s)
    {
        var reader = new BinaryReader(s);
        try
        {
            while (true)
            {
                byte[] body = reader.ReadBytes(reader.ReadInt32());
                inbox.Enqueue(() => Handle(new BinaryReader(new MemoryStream(body))));
            }
        }
        catch (Exception)
        {
            inbox.Enqueue(() => { if (stream == s) Disconnect(); });
        }
    }

    public static void Disconnect()
    {
        bool wasConnected = connected;
        if (offline) { offline = false; player.ID = -1; }
        Close();
        bool left = room != null;
        room = null;
        if (left) Host.CallOnAll("OnLeftRoom");
        if (wasConnected) Host.CallOnAll("OnDisconnectedFromPhoton");
    }

    static void Close()
    {
        connectionState = ConnectionState.Disconnected;
        stream = null;
        client?.Close();
        client = null;
    }

    static void Send(Action<BinaryWriter> write)
    {
        if (stream == null) return;
        var body = new MemoryStream();
        write(new BinaryWriter(body));
        var frame = new MemoryStream();
        var w = new BinaryWriter(frame);
        w.Write((int)body.Length);
        w.Write(body.ToArray());
        try { stream.Write(frame.ToArray()); }
        catch (Exception) { }
    }

    // ---- rooms ----

    public static bool JoinRandomRoom() => JoinRandomRoom(null, 0);

    /// <summary>
    /// The expected custom properties are dropped, so rooms are not filtered by them as PUN classic
    /// does; only the player cap is sent.
    /// </summary>
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers) =>
        Join(0, null, new RoomOptions { MaxPlayers = expectedMaxPlayers });

    /// <summary>
    /// The lobby argument is ignored here and in JoinOrCreateRoom. In PUN classic it chooses the
    /// lobby the room is listed in.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) =>
        Join(1, roomName, roomOptions ?? new RoomOptions());

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) =>
        Join(2, roomName, roomOptions ?? new RoomOptions());

    static bool Join(byte kind, string name, RoomOptions options)
    {
        if (offline)
        {
            room = new Room { Name = name ?? "offline room", MaxPlayers = options.MaxPlayers, masterClientId = player.ID };
            if (options.CustomRoomProperties != null) room.CustomProperties = options.CustomRoomProperties;
            room.players[player.ID] = player;
            Host.CallOnAll("OnJoinedRoom");
            return true;
        }
        if (connectionState != ConnectionState.Connected || room != null) return false;
        Send(w =>
        {
            w.Write((byte)2); w.Write(kind); w.Write(name ?? ""); w.Write(options.MaxPlayers); w.Write(options.IsOpen);
            WriteBlob(w, options.CustomRoomProperties ?? new Hashtable());
            w.Write(player.NickName ?? ""); WriteBlob(w, player.CustomProperties);
        });
        return true;
    }

    internal static void SendPlayerProperties()
    {
        if (!offline && room != null) Send(w => { w.Write((byte)4); WriteBlob(w, player.CustomProperties); });
    }

    public static void LoadLevel(string levelName)
    {
        if (automaticallySyncScene && !offline && room != null && isMasterClient) Send(w => { w.Write((byte)6); w.Write(levelName); });
        isMessageQueueRunning = false;
        UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);
    }

    // ---- objects ----

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data) =>
        Spawn(prefabName, position, rotation, player.ID, data, false);

    /// <summary>
    /// The group argument is ignored here and in Instantiate. PUN classic uses it as the interest
    /// group for the object's messages.
    /// </summary>
    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data) =>
        isMasterClient ? Spawn(prefabName, position, rotation, 0, data, true) : null;

    static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int ownerId, object[] data, bool sceneObject)
    {
        int viewId = Math.Max(player.ID, 0) * 100000 + ++lastViewNumber;
        GameObject go = Create(prefabName, position, rotation, ownerId, viewId, data, player);
        if (!offline && room != null)
            SendEvent(0, 1, viewId, sceneObject, EventInstantiate, prefabName, position, rotation, ownerId, viewId, data);
        return go;
    }

    static GameObject Create(string prefabName, Vector3 position, Quaternion rotation, int ownerId, int viewId, object[] data, PhotonPlayer sender)
    {
        var prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null) { Debug.Log("PhotonNetwork: no prefab " + prefabName); return null; }
        GameObject go = Host.Instantiate(prefab, position, rotation, clone =>
        {
            PhotonView view = clone.GetComponent<PhotonView>();
            view.viewID = viewId;
            view.ownerId = ownerId;
            view.instantiationData = data;
            view.prefabName = prefabName;
            views[viewId] = view;
        }, out _);
        PhotonView v = go.GetComponent<PhotonView>();
        foreach (var mb in go.GetComponents<UnityEngine.MonoBehaviour>())
            if (!(mb is PhotonView)) Host.Call(mb, "OnPhotonInstantiate", new PhotonMessageInfo(sender, v));
        return go;
    }

    public static void Destroy(GameObject targetGo)
    {
        PhotonView view = targetGo.GetComponent<PhotonView>();
        // PUN classic refuses, with a logged error, to network-destroy an object the client
        // neither owns nor controls as master client. This stub sends the destroy for any view and
        // always destroys locally.
        if (view != null && !offline && room != null)
            SendEvent(0, 2, view.viewID, false, EventDestroy, view.viewID);
        UnityEngine.Object.Destroy(targetGo);
    }

    // ---- events ----

    /// <summary>target 0: the others, 1: the master client. cache 1 keeps it for players who join later, 2 drops what was kept for the view.</summary>
    internal static void SendEvent(byte target, byte cache, int viewId, bool sceneObject, params object[] content)
    {
        Send(w =>
        {
            w.Write((byte)5); w.Write(target); w.Write(cache); w.Write(viewId); w.Write(sceneObject);
            WriteBlob(w, content);
        });
    }

    static void Dispatch()
    {
        while (isMessageQueueRunning && inbox.TryDequeue(out Action action))
        {
            try { action(); }
            catch (Exception e) { Host.Report(e); }
        }
    }

    static void Handle(BinaryReader r)
    {
        switch (r.ReadByte())
        {
            case 10:
                int actor = r.ReadInt32();
                room = new Room { Name = r.ReadString(), MaxPlayers = r.ReadByte(), IsOpen = r.ReadBoolean() };
                string level = r.ReadString();
                room.CustomProperties = (Hashtable)ReadBlob(r);
                room.masterClientId = r.ReadInt32();
                player.ID = actor;
                for (int n = r.ReadInt32(); n > 0; n--)
                {
                    var p = new PhotonPlayer { ID = r.ReadInt32(), NickName = r.ReadString(), CustomProperties = (Hashtable)ReadBlob(r) };
                    room.players[p.ID] = p.ID == actor ? player : p;
                }
                Host.CallOnAll("OnJoinedRoom");
                if (automaticallySyncScene && level.Length > 0 && level != Host.ActiveScene) LoadLevel(level);
                break;
            case 11:
                byte kind = r.ReadByte();
                object[] codeAndMsg = { r.ReadInt16(), r.ReadString() };
                Host.CallOnAll(kind == 0 ? "OnPhotonRandomJoinFailed" : "OnPhotonJoinRoomFailed", (object)codeAndMsg);
                break;
            case 12:
                var joined = new PhotonPlayer { ID = r.ReadInt32(), NickName = r.ReadString(), CustomProperties = (Hashtable)ReadBlob(r) };
                if (room == null) break;
                room.players[joined.ID] = joined;
                Host.CallOnAll("OnPhotonPlayerConnected", joined);
                break;
            case 13:
                int left = r.ReadInt32();
                if (room == null || !room.players.TryGetValue(left, out PhotonPlayer gone)) break;
                room.players.Remove(left);
                room.masterClientId = r.ReadInt32();
                foreach (PhotonView v in views.Values.ToList())
                    if (v != null && v.ownerId == left) UnityEngine.Object.Destroy(v.gameObject);
                Host.CallOnAll("OnPhotonPlayerDisconnected", gone);
                break;
            case 14:
                PhotonPlayer changed = FindPlayer(r.ReadInt32());
                var props = (Hashtable)ReadBlob(r);
                if (changed != null) changed.CustomProperties = props;
                break;
            case 15:
                PhotonPlayer sender = FindPlayer(r.ReadInt32());
                OnEvent((object[])ReadBlob(r), sender);
                break;
            case 16:
                string next = r.ReadString();
                if (automaticallySyncScene && next != Host.ActiveScene) LoadLevel(next);
                break;
        }
    }

    static void OnEvent(object[] e, PhotonPlayer sender)
    {
        switch ((byte)e[0])
        {
            case EventInstantiate:
                Create((string)e[1], (Vector3)e[2], (Quaternion)e[3], (int)e[4], (int)e[5], (object[])e[6], sender);
                break;
            case EventRpc:
                if (views.TryGetValue((int)e[1], out PhotonView target) && target != null)
                    target.ExecuteRpc((string)e[2], (object[])e[3], sender);
                break;
            case EventSerialize:
                if (views.TryGetValue((int)e[1], out PhotonView observed) && observed != null)
                    Observe(observed, new PhotonStream(false, (object[])e[2]), sender);
                break;
            case EventDestroy:
                if (views.TryGetValue((int)e[1], out PhotonView destroyed) && destroyed != null)
                    UnityEngine.Object.Destroy(destroyed.gameObject);
                break;
        }
    }

    static void Observe(PhotonView view, PhotonStream s, PhotonPlayer sender)
    {
        foreach (Component c in view.ObservedComponents)
            if (c is IPunObservable observable)
            {
                try { observable.OnPhotonSerializeView(s, new PhotonMessageInfo(sender, view)); }
                catch (Exception ex) { Host.Report(ex); }
            }
    }

    /// <summary>About ten times a second each observed view that this client owns is written to the others.</summary>
    static void Serialize()
    {
        if (offline || room == null || room.PlayerCount < 2 || Time.time < nextSerialize) return;
        nextSerialize = Time.time + SerializationInterval;
        foreach (PhotonView view in views.Values.ToList())
        {
            if (view == null || !view.isMine || view.synchronization == ViewSynchronization.Off || !view.gameObject.activeInHierarchy) continue;
            var s = new PhotonStream(true, null);
            Observe(view, s, player);
            object[] values = s.ToArray();
            if (values.Length > 0) SendEvent(0, 0, view.viewID, false, EventSerialize, view.viewID, values);
        }
    }

    // ---- values on the wire, keeping their types ----

    static void WriteBlob(BinaryWriter w, object value)
    {
        var body = new MemoryStream();
        WriteValue(new BinaryWriter(body), value);
        w.Write((int)body.Length);
        w.Write(body.ToArray());
    }

    static object ReadBlob(BinaryReader r)
    {
        int length = r.ReadInt32();
        return ReadValue(new BinaryReader(new MemoryStream(r.ReadBytes(length))));
    }

    static void WriteValue(BinaryWriter w, object v)
    {
        switch (v)
        {
            case null: w.Write('n'); break;
            case bool b: w.Write('b'); w.Write(b); break;
            case byte b: w.Write('y'); w.Write(b); break;
            case short s: w.Write('k'); w.Write(s); break;
            case int i: w.Write('i'); w.Write(i); break;
            case long l: w.Write('l'); w.Write(l); break;
            case float f: w.Write('f'); w.Write(f); break;
            case double d: w.Write('d'); w.Write(d); break;
            case string s: w.Write('s'); w.Write(s); break;
            case Vector2 v2: w.Write('2'); w.Write(v2.x); w.Write(v2.y); break;
            case Vector3 v3: w.Write('3'); w.Write(v3.x); w.Write(v3.y); w.Write(v3.z); break;
            case Quaternion q: w.Write('q'); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); break;
            case Color c: w.Write('c'); w.Write(c.r); w.Write(c.g); w.Write(c.b); w.Write(c.a); break;
            case Hashtable h:
                w.Write('h'); w.Write(h.Count);
                foreach (var pair in h) { WriteValue(w, pair.Key); WriteValue(w, pair.Value); }
                break;
            case object[] a:
                w.Write('a'); w.Write(a.Length);
                foreach (object item in a) WriteValue(w, item);
                break;
            default: throw new NotSupportedException("PhotonNetwork cannot send a " + v.GetType());
        }
    }

    static object ReadValue(BinaryReader r)
    {
        switch (r.ReadChar())
        {
            case 'n': return null;
            case 'b': return r.ReadBoolean();
            case 'y': return r.ReadByte();
            case 'k': return r.ReadInt16();
            case 'i': return r.ReadInt32();
            case 'l': return r.ReadInt64();
            case 'f': return r.ReadSingle();
            case 'd': return r.ReadDouble();
            case 's': return r.ReadString();
            case '2': return new Vector2(r.ReadSingle(), r.ReadSingle());
            case '3': return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            case 'q': return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            case 'c': return new Color(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            case 'h':
                var h = new Hashtable();
                for (int n = r.ReadInt32(); n > 0; n--) h[ReadValue(r)] = ReadValue(r);
                return h;
            case 'a':
                var a = new object[r.ReadInt32()];
                for (int i = 0; i < a.Length; i++) a[i] = ReadValue(r);
                return a;
            default: throw new InvalidDataException("bad value tag");
        }
    }
}
