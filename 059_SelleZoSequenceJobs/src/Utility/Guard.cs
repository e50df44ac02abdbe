using System;

namespace SelleZo.Sequence.Jobs.Utility
{
    /// <summary>
    /// Argument checks of the jobs part (its own copy, as each part holds one).
    /// </summary>
    internal static class Guard
    {
        internal static void ArgumentNotNull(string paramName, object paramValue)
        {
            if (paramValue == null)
            {
                throw new ArgumentNullException(paramName);
            }
        }
    }
}
