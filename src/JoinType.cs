/// <summary>
/// The kind of operation used to get into a room.
/// </summary>
internal enum JoinType
{
    /// <summary>
    /// Internal, so only code in the same assembly can use these values.
    /// </summary>
    CreateRoom = 0,

    JoinRoom = 1,

    JoinRandomRoom = 2,

    JoinOrCreateRoom = 3
}
