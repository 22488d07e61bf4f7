/// <summary>
/// Affects which velocities of a Rigidbody get serialized.
/// </summary>
public enum OnSerializeRigidBody
{
    /// <summary>
    /// Explicit values keep each name's number fixed even if members are reordered.
    /// </summary>
    OnlyVelocity = 0,

    OnlyAngularVelocity = 1,

    All = 2
}
