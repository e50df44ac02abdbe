namespace SelleZo.Sequence.Jobs.Distribution
{
    /// <summary>
    /// Common constants.
    /// </summary>
    internal static class Consts
    {
        /// <summary>
        /// The Data Contract namespace.
        /// </summary>
        public const string DataContractNamespace = "http://vendor.example/sequence/2008/03/notifications";
    }
}
