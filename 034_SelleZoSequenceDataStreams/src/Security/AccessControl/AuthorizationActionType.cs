namespace SelleZo.Sequence.DataStreams.Security.AccessControl
{
    /// <summary>
    /// Permission masks of the data-stream component's authorized actions: each a distinct bit of
    /// the permission int that the access control service stores and tests.
    /// </summary>
    internal static class AuthorizationActionType
    {
        /// <summary>
        /// Reading a data stream's data and dashboards; the same bit as viewing elsewhere.
        /// </summary>
        internal const int Read = 0x40000000;
    }
}
