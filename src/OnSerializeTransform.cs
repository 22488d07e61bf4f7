/// <summary>
/// Affects how the PhotonTransformView component serializes data of the Transform.
/// </summary>
/// <remarks>
/// The describes the current Transform, which might have a Rigidbody.
/// This value affects both, your outbound serialized data and which you
/// apply upon inbound network updates.
/// </remarks>
public enum OnSerializeTransform
{
    OnlyPosition = 0,

    OnlyRotation = 1,

    OnlyScale = 2,

    /// <summary>
    /// These are not bit flags: 3 and 4 are separate options, and OnlyPosition | OnlyRotation gives
    /// 1, not 3.
    /// </summary>
    PositionAndRotation = 3,

    All = 4
}
