/// <summary>
/// Describes available encryption modes for secure data exchange in AuthenticationValues.EncryptionData.
/// </summary>
/// <remarks>
/// Payload Encryption is available for Photon SDK v4.x / Photon Turnbased v2.7+.<br/>
/// Datagram Encryption is available for Photon SDK v4.2 / Turnbased v3.1 (or newer).
/// </remarks>
public enum EncryptionMode
{
    /// <summary>
    /// The Photon Payloads (only) are encrypted with a pre-shared secret. Datagram headers are NOT encrypted.
    /// </summary>
    /// <remarks>
    /// This is the easiest way to get some protection out-of-the-box but it is also more
    /// limited. Some attacks can still take place due to some data in the datagram.
    /// </remarks>
    PayloadEncryption = 0,

    /// <summary>
    /// Encrypts Photon datagrams including datagram headers (the complete payload). Outside observers know only when/who/where.
    /// </summary>
    /// <remarks>
    /// Should there be any concerns the method "PayloadEncryption" might not be enough
    /// you can use DatagramEncryption which encrypts the Payload and the header.
    /// Again this won't let the sender or the receiver know that is being sent or by whom.
    /// Outside observers will only know when/who/where but not what.
    ///
    /// This Encryption mode requires relatively small amounts of data to be exchanged but it requires
    /// powerful CPUs for data encryption.
    /// </remarks>
    DatagramEncryption = 10
}

/// <summary>
/// Constants for encryption-parameters dictionary keys.
/// </summary>
public static class EncryptionDataParameters
{
    /// <summary>Key for encryption mode which is passed when setting up encryption to client by Photon Cloud. </summary>
    public const byte Mode = 0;

    /// <summary>Key for first secrets string which is passed when setting up encryption to client by Photon Cloud. </summary>
    public const byte Secret1 = 1;

    /// <summary>Key for second secrets string which is passed when setting up encryption to client by Photon Cloud. </summary>
    public const byte Secret2 = 2;
}

/// <summary>
/// Options for authentication modes. Auth Only or with encryption for the Photon Cloud.
/// </summary>
/// <remarks>
/// Encrypted authentification auth requires an encrypted connection.
/// </remarks>
public enum AuthModeOption
{
    /// <summary>Authentication without encryption.</summary>
    Auth,
    /// <summary>Sends only encrypted data and waits for response to do secure authentication.</summary>
    AuthOnce,
    /// <summary>Like AuthOnce, over a secure websocket connection.</summary>
    AuthOnceWss
}

/// <summary>Options how ownership of a PhotonView can be transferred.</summary>
public enum OwnershipOption { Fixed, Takeover, Request }
