/// <summary>
/// Defines how a room gets joined.
/// </summary>
public enum JoinMode : byte
{
    /// <summary>
    /// Backed by byte, so each mode fits in one byte; 0 is the default.
    /// </summary>
    Default = 0,

    CreateIfNotExists = 1,

    JoinOrRejoin = 2,

    RejoinOnly = 3
}
