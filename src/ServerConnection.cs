/// <summary>
/// The server a client is currently connected to.
/// </summary>
public enum ServerConnection
{
    /// <summary>
    /// As value 0, this is what an unassigned field of this type reads.
    /// </summary>
    MasterServer = 0,

    GameServer = 1,

    NameServer = 2
}
