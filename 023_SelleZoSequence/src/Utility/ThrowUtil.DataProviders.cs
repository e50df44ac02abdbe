using System;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// ThrowUtil members the data providers (SelleZo.Sequence.Data) call.
    /// </summary>
    internal static partial class ThrowUtil
    {
        internal static Exception ArgumentNullException(string message, string paramName)
        {
            return new ArgumentNullException(paramName, message);
        }

        internal static Exception ArgumentOutOfRangeException(string paramName)
        {
            return new ArgumentOutOfRangeException(paramName);
        }
    }
}
