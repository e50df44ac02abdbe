using System;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// Reads Guids from request values and other text.
    /// </summary>
    public static class GuidUtil
    {
        /// <summary>
        /// Parses <paramref name="value"/> in any of the Guid formats; false (and Guid.Empty) for
        /// null, empty or malformed text.
        /// </summary>
        public static bool TryParse(string value, out Guid result)
        {
            return Guid.TryParse(value, out result);
        }
    }
}
