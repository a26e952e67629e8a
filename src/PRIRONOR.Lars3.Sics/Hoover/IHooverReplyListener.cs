namespace PRIRONOR.Lars3.Sics.Hoover
{
    /// <summary>
    /// Receives the raw bytes the balance sends while it streams Hoover data.
    /// </summary>
    public interface IHooverReplyListener
    {
        /// <summary>
        /// Called on the reader thread with each chunk as it arrives; a chunk may end inside a
        /// frame.
        /// </summary>
        void OnHooverReplyReceived(byte[] data);
    }
}
