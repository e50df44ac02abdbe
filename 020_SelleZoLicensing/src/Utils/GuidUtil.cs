namespace SelleZo.Licensing.Utils
{
    using System;

    /// <summary>
    /// Parses Guid strings without throwing.
    /// </summary>
    internal static class GuidUtil
    {
        public static bool TryParse(string value, out Guid result)
        {
            return Guid.TryParse(value, out result);
        }
    }
}
