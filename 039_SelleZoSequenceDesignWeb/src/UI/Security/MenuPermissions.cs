/*
 * Byte-backed menu permission levels; LimitedAccess is 0, so it is the default value, and the
 * declared order differs from the numeric order.
 */
namespace SelleZo.Sequence.Design.Web.UI.Security
{
    using System;

    [Serializable]
    internal enum MenuPermissions : byte
    {
        Contribute = 1,
        FullControl = 2,
        LimitedAccess = 0,
        ReadOnly = 3,
        ReadWrite = 4
    }
}
