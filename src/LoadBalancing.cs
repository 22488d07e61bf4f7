/// <summary>
/// The lobby type defines the default behaiour of PhotonNetwork.autojoinLobby .
/// </summary>
public enum LobbyType : byte
{
    /// <summary>Standard lobby behaviour. Room names must be unique. Room-listings are not sent (buuuh!).</summary>
    Default = 0,

    /// <summary>The new, custom behaviour. Room names can be doubled when the both hold different game-properties.</summary>
    SqlLobby = 2,

    /// <summary>This lobby's (type) room lists are large and contain random rooms only. A client can request X random room within a limit.</summary>
    AsyncRandomLobby = 3,
}

/// <summary>
/// Set the matchmaking type a client should use when joining random games in PhotonNetwork.JoinRandomRoom.
/// </summary>
/// <remarks>Set this before joining a room, best in OnJoinedLobby or before you call PhotonNetwork.JoinRandomRoom.</remarks>
public enum MatchmakingMode : byte
{
    /// <summary>
    /// The naive default behaviour of "fill rooms" fills each room until it's full; game servers will then fill one after another.
    /// </summary>
    FillRoom = 0,

    /// <summary>
    /// Rooms are randomly sorted and the rooms with the highest capaciety-to-fill ratio get picked for joining.
    /// The system will fill all rooms to (almost) equal size but will respect the MaxPlayers value of individual rooms.
    /// </summary>
    SerialMatching = 1,

    /// <summary>
    /// Distributes players across all available rooms randomly. Respects the MaxPlayers value of individual room, too.
    /// </summary>
    RandomMatching = 2
}
