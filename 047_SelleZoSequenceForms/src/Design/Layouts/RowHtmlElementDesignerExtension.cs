/*
 * Marks an element whose class matches the row pattern as a row, shown under the alias Row. A row
 * can grow in height, but it cannot be moved, widened or freely resized, and its content cannot be
 * edited. Its action list is added after any lists from the base and offers row moves, row inserts
 * and a first column.
 */
using SelleZo.Sequence.Forms.Design.Wrappers;
using System.Collections.Generic;
using System.ComponentModel;

namespace SelleZo.Sequence.Forms.Design.Layouts
{
    internal sealed class RowHtmlElementDesignerExtension : LayoutHtmlElementDesignerExtensionBase
    {
        internal RowHtmlElementDesignerExtension()
        {
        }

        internal override bool SupportsAllowContentEdit
        {
            get { return true; }
        }

        internal override bool AllowContentEdit
        {
            get { return false; }
        }

        internal override bool SupportsAllowMove
        {
            get { return true; }
        }

        internal override bool AllowMove
        {
            get { return false; }
        }

        internal override bool SupportsAllowWidthResize
        {
            get { return true; }
        }

        internal override bool AllowWidthResize
        {
            get { return false; }
        }

        internal override bool SupportsAllowHeightResize
        {
            get { return true; }
        }

        internal override bool AllowHeightResize
        {
            get { return true; }
        }

        internal override bool SupportsAllowResize
        {
            get { return true; }
        }

        internal override bool AllowResize
        {
            get { return false; }
        }

        internal override bool SupportsTagAlias
        {
            get { return true; }
        }

        internal override string TagAlias
        {
            get { return "Row"; }
        }

        internal override bool HasActionListsExplicit
        {
            get { return true; }
        }

        internal override void FilterActionLists(System.Collections.Generic.IList<DesignerActionListWrapper> actionLists)
        {
            base.FilterActionLists(actionLists);

            // The action list is built for the designer's element and computes its items from that
            // element's current position.
            actionLists.Add(new DesignerActionListWrapper(new RowHtmlElementActionList(this.Designer.HtmlElement)));
        }

        internal static bool IsApplicable(string @class)
        {
            // The class must not be null, because Regex.IsMatch throws on null input.
            return CompiledLayoutRegex.RowRegex.IsMatch(@class);
        }
    }
}
