/// <summary>
/// Levels for debug and error logging, set in PhotonNetwork.logLevel.
/// </summary>
public enum PhotonLogLevel
{
    /// <summary>Show only errors. Minimal logging.</summary>
    ErrorsOnly,
    /// <summary>Logs some of the workflow, calls and results.</summary>
    Informational,
    /// <summary>All possible logging, for debugging only.</summary>
    Full
}
