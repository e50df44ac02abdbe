/*
 * Sort keys for deployment lists: by type, name or description.
 */
namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    using System;

    internal enum SortOrder
    {
        Type,
        Name,
        Description
    }
}
