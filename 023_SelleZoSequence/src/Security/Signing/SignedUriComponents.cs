using System;

namespace SelleZo.Sequence.Security.Signing
{
    /// <summary>
    /// The parts of a URI that its signature covers.
    /// </summary>
    [Flags]
    public enum SignedUriComponents
    {
        None = 0,
        Path = 1,
        Query = 2,
        ExpiryTime = 4,
        /// <summary>Path, query and expiry time together.</summary>
        Component = Path | Query | ExpiryTime,
    }
}
