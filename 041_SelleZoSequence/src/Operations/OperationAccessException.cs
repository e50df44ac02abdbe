namespace SelleZo.Sequence.Operations
{
    using System;

    /// <summary>
    /// Thrown when a policy of the operation denies access; the policy's own exception is the inner one.
    /// </summary>
    [Serializable]
    public class OperationAccessException : Exception
    {
        public OperationAccessException(string message) : base(message)
        {
        }

        public OperationAccessException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
