/*
 * Signals that a work batch item was not processed yet: callers share the one Instance, the fixed
 * text overrides Message, and the private serialization constructor lets the runtime rebuild it.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
    [Serializable]
    public sealed class WorkBatchItemNotProcessedYetException : Exception
    {
        private const string message = "WorkBatchItem was not processed yet";

        public static WorkBatchItemNotProcessedYetException Instance { get; } = new WorkBatchItemNotProcessedYetException ();

        WorkBatchItemNotProcessedYetException () { }

        private WorkBatchItemNotProcessedYetException ( SerializationInfo info, StreamingContext context ) : base ( info, context ) { }

        public override string Message => message;
    }
}
