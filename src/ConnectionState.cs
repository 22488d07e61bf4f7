/// <summary>
/// The peer's Connection State is used internally to open and close connections the the Master, Game and Lobby servers.
/// </summary>
/// <remarks>This is not specifically a state of the client or the application. Rather the dominant server connection determines this value.</remarks>
public enum ConnectionState
{
    /// <summary>Not connected.</summary>
    Disconnected = 0,

    /// <summary>A connection is being established.</summary>
    Connecting = 1,

    /// <summary>The client is connected.</summary>
    Connected = 2,

    /// <summary>The connection is being closed.</summary>
    Disconnecting = 3,

    /// <summary>
    /// The members run 0 to 4 without gaps, so a field that was never assigned reads Disconnected,
    /// not this state.
    /// </summary>
    InitializingApplication = 4
}
