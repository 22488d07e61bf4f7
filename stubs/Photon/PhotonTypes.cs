// Stand-in for the networking library's (PUN classic) types that the scripts use: views, players,
// rooms, streams, callbacks and the property table.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    /// <summary>A missing key reads as null.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out object value) ? value : null;
            set => base[key] = value;
        }
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }

    /// <summary>Every callback the scripts override; the library calls them on all scripts of the scene.</summary>
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnLeftLobby() { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnPhotonInstantiate(PhotonMessageInfo info) { }
    }
}

public class PunRPC : Attribute { }

/// <summary>
/// PUN also has buffered and via-server targets.
/// </summary>
public enum PhotonTargets { All, Others, MasterClient }

public enum CloudRegionCode { eu, us, asia, jp, au, usw, sa, cae, kr, @in, none }

public enum DisconnectCause { ExceptionOnConnect, Exception, DisconnectByServerTimeout, DisconnectByServerLogic }

public class TypedLobby { }

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsOpen = true;
    public ExitGames.Client.Photon.Hashtable CustomRoomProperties;
}

public class PhotonPlayer
{
    public int ID { get; internal set; }
    public string NickName { get; set; } = "";
    public ExitGames.Client.Photon.Hashtable CustomProperties { get; internal set; } = new ExitGames.Client.Photon.Hashtable();
    public bool IsLocal => this == PhotonNetwork.player;

    /// <summary>Merges the values in; in an online room the other players get them too.</summary>
    public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet)
    {
        foreach (var pair in propertiesToSet) CustomProperties[pair.Key] = pair.Value;
        // Only a local player's change is sent on; PUN also sends values set on another player.
        // Null values stay stored here, where PUN removes their keys.
        if (IsLocal) PhotonNetwork.SendPlayerProperties();
    }

    public override string ToString() => "#" + ID + " '" + NickName + "'";
}

public class Room
{
    public string Name { get; internal set; }
    public byte MaxPlayers { get; internal set; }
    public bool IsOpen { get; internal set; } = true;
    public ExitGames.Client.Photon.Hashtable CustomProperties { get; internal set; } = new ExitGames.Client.Photon.Hashtable();
    internal readonly SortedDictionary<int, PhotonPlayer> players = new SortedDictionary<int, PhotonPlayer>();
    internal int masterClientId;
    public int PlayerCount => players.Count;
}

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;
    public PhotonMessageInfo(PhotonPlayer player, PhotonView view) { sender = player; photonView = view; }
}

public class PhotonStream
{
    readonly List<object> values;
    int readIndex;
    internal PhotonStream(bool write, object[] incoming)
    {
        isWriting = write;
        values = incoming == null ? new List<object>() : new List<object>(incoming);
    }
    public bool isWriting { get; }
    public bool isReading => !isWriting;
    /// <summary>
    /// PUN logs an error and drops the value when the stream is reading; this adds it in either
    /// mode.
    /// </summary>
    public void SendNext(object obj) => values.Add(obj);
    public object ReceiveNext() => values[readIndex++];
    internal object[] ToArray() => values.ToArray();
}

public class PhotonView : Photon.MonoBehaviour
{
    public int viewID;
    public int ownerId;
    public object[] instantiationData;
    public ViewSynchronization synchronization = ViewSynchronization.UnreliableOnChange;
    public List<Component> ObservedComponents = new List<Component>();
    internal string prefabName;

    /// <summary>Owned by this client, or a scene object (owner 0) on the master client.</summary>
    public bool isMine => ownerId == PhotonNetwork.player.ID || (ownerId == 0 && PhotonNetwork.isMasterClient);
    public PhotonPlayer owner => PhotonNetwork.FindPlayer(ownerId);

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        bool local = target == PhotonTargets.All || (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient);
        if (!PhotonNetwork.offlineMode && PhotonNetwork.inRoom && !(target == PhotonTargets.MasterClient && local))
            PhotonNetwork.SendEvent((byte)(target == PhotonTargets.MasterClient ? 1 : 0), 0, viewID, false,
                PhotonNetwork.EventRpc, viewID, methodName, parameters);
        if (local) ExecuteRpc(methodName, parameters, PhotonNetwork.player);
    }

    /// <summary>Calls the [PunRPC] methods of that name on this view's object.</summary>
    internal void ExecuteRpc(string methodName, object[] parameters, PhotonPlayer sender)
    {
        foreach (UnityEngine.MonoBehaviour mb in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
        {
            var method = Host.FindMethod(mb.GetType(), methodName);
            // The sender goes unused, though PUN hands it to an RPC whose last parameter is a
            // PhotonMessageInfo; a name with no [PunRPC] method is skipped silently where PUN logs
            // an error.
            if (method != null && method.IsDefined(typeof(PunRPC), true)) Host.Call(mb, methodName, parameters);
        }
    }

    void OnDestroy() => PhotonNetwork.views.Remove(viewID);
}
