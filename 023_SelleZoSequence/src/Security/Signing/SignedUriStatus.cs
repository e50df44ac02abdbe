namespace SelleZo.Sequence.Security.Signing
{
    public enum SignedUriStatus
    {
        /// <summary>The URI carries no signature.</summary>
        NotSigned,
        /// <summary>The signature does not match the URI.</summary>
        Invalid,
        /// <summary>The signature matches but the expiry time has passed.</summary>
        Expired,
        Valid,
    }
}
