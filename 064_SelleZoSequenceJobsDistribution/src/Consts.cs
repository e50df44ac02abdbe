namespace SelleZo.Sequence.Jobs.Distribution
{
    /// <summary>
    /// Common constants.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// The Data Contract namespace.
        /// </summary>
        public const string NotificationsNamespace = "http://vendor.example/sequence/2008/03/notifications";
    }
}
