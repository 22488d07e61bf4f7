/// <summary>
/// Defines the target players of any Room event / RPC: Others, All, MasterClient.
/// </summary>
/// <remarks>Also used to define which players get PhotonPlayer.CustomProperties of the Room, Actor or both.</remarks>
public enum ReceiverGroup : byte
{
    /// <summary>
    /// Others is 0, so a ReceiverGroup field left unassigned targets Others, not All.
    /// </summary>
    Others = 0,

    All = 1,

    MasterClient = 2
}
