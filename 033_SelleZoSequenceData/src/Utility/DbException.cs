using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Data.Utility
{
    /// <summary>
    /// A failure of the data layer with a message of its own; callers that catch ADO.NET's
    /// DbException catch it too.
    /// </summary>
    [Serializable]
    internal sealed class DbException : System.Data.Common.DbException
    {
        internal DbException(string message)
            : base(message)
        {
        }

        internal DbException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        private DbException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
