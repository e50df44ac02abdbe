/*
 * Declares an administration context menu with a node type id, node value and required action.
 */
namespace SelleZo.Sequence.Design.Web.UI
{
    using System;

    internal interface IAdministrationContextMenu
    {
        // Properties
        Guid NodeTypeId { get; set; }
        string NodeValue { get; set; }
        string RequiredAction { get; set; }
    }
}
