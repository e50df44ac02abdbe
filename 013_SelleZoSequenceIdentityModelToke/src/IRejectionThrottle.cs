namespace SelleZo.Sequence.IdentityModel.Tokens
{
    /// <summary>
    /// An interface that can be implemented to throttle rejection calls during retrieval of tokens
    /// </summary>
    public interface IRejectionThrottle
    {
        /// <summary>
        /// Returns true is either calls to this method being made within the constant back-off window or if
        /// the back-off semaphore or lock is being used by the caller.
        /// </summary>
        /// <returns>
        /// A boolean value indicating that the call should be rejected or not.
        /// </returns>
        bool ShouldReject();
    }
}
