using System;

namespace SelleZo.Sequence.HotOperations.Services.Utility
{
    /// <summary>
    /// Reads a GUID from the text of a request parameter.
    /// </summary>
    internal static class GuidUtil
    {
        internal static bool TryParse(string value, out Guid result)
        {
            return SelleZo.Sequence.Utility.GuidUtil.TryParse(value, out result);
        }
    }
}
