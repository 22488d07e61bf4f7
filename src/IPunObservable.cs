/*
 * Declares the single callback through which a script takes part in a PhotonView's regular
 * synchronization. One method serves both directions, so an implementation branches on whether the
 * stream is writing. The owner sends its current values, and remote copies read them back and
 * apply them. Only values passed through the stream are synchronized, and anything left out stays
 * local to each client.
 */
using ExitGames.Client.Photon;


/// <summary>
/// Reads must mirror writes exactly. If the owner sends a float then an int, the reader must take a
/// float first and an int second, or its casts fail.
/// </summary>
public interface IPunObservable
{
    /// <summary>
    /// Called by PUN several times per second, so that your script can write and read synchronization data for the PhotonView.
    /// </summary>
    /// <remarks>
    /// This method will be called in scripts that are assigned as Observed component of a PhotonView.<br/>
    /// PhotonNetwork.SerializationRate affects how often this method is called.<br/>
    /// PhotonNetwork.sendInterval affects how often packages are sent by this client.
    ///
    /// Implementing this method, you can customize which data a PhotonView regularly synchronizes.
    /// Your code defines what is being sent (content) and how your data is used by receiving clients.
    ///
    /// Unlike other callbacks, <i>OnPhotonSerializeView only gets called when it is assigned
    /// to a PhotonView</i> as PhotonView.observed script.
    ///
    /// To make use of this method, the PhotonStream is essential. It will be in "writing" mode" on the
    /// owner's client and in "reading mode" on remote clients. Each client should only send (write) updates for
    /// the objects they own and read updates for remote objects (owned by someone else).
    /// This combination of write and read, owner and remote, is essential to keep clients synchronized.
    ///
    /// To write a stream, use the PhotonStream.SendNext method.
    /// To read a stream, use the PhotonStream.ReceiveNext method.
    /// These methods will write/read in a fixed order. When reading, make sure to use the same types in the same order.
    /// </remarks>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
