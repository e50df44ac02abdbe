namespace SelleZo.Sequence.Operations
{
    using System;

    /// <summary>
    /// Wraps an exception thrown while an operation handler was invoked.
    /// </summary>
    [Serializable]
    public class OperationInvocationException : Exception
    {
        public OperationInvocationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
