/// <summary>
/// Options to synchronize the attached PhotonView, controlling what data is sent.
/// </summary>
/// <remarks>
/// UnreliableOnChange will serialize data equal to Unreliable and apply it equal to ReliableDeltaCompressed.<br/>
/// The best case for UnreliableOnChange is a PhotonView that doesn't send updates every frame but only synchronizes on change.
/// Do not use this value when OnPhotonSerializeView uses SendNext anywhere in the code!<br/>
///
/// ReliableDeltaCompressed will serialize data equal to Unreliable in the end. This saves some bytes per updates but usually won't reduce
/// traffic. When the source value changes only, the delta is the same as if the value was cached locally. So traffic reduction is only the difference
/// between sending it with identifier/event (Unreliable) and caching identifiers locally which saves a few bytes per message.
/// Do not use ReliableDeltaCompressed when OnPhotonSerializeView uses SendNext anywhere in the code!
/// </remarks>
public enum ViewSynchronization
{
    /// <summary>
    /// Being 0, Off is the value of any field of this type that was never assigned.
    /// </summary>
    Off = 0,
    ReliableDeltaCompressed = 1,
    Unreliable = 2,
    /// <summary>
    /// The values 0 to 3 are consecutive and not flags, so ReliableDeltaCompressed | Unreliable
    /// gives 3, which is UnreliableOnChange rather than a mix of the two.
    /// </summary>
    UnreliableOnChange = 3
}
