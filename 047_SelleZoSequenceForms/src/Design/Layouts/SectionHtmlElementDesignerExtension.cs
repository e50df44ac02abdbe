/*
 * Marks an element whose class matches the section pattern as a section row of a layout, shown
 * under the alias Section. Its action lists combine two sources. The base adds the layout-row list
 * only when the class also matches the layout-row pattern, and this class adds a section list for
 * adding a missing header or body.
 */
using SelleZo.Sequence.Forms.Design.Wrappers;
using System.Collections.Generic;

namespace SelleZo.Sequence.Forms.Design.Layouts
{
    internal sealed class SectionHtmlElementDesignerExtension : LayoutRowHtmlElementDesignerExtensionBase
    {
        internal SectionHtmlElementDesignerExtension()
        {
        }

        internal override LayoutRowHtmlElementType RowType
        {
            get { return LayoutRowHtmlElementType.Section; }
        }

        internal override bool SupportsTagAlias
        {
            get { return true; }
        }

        internal override string TagAlias
        {
            get { return "Section"; }
        }

        internal override bool CanFilterActionLists
        {
            get { return true; }
        }

        internal override void FilterActionLists(IList<DesignerActionListWrapper> actionLists)
        {
            // The base runs first, so any layout-row actions come before the section actions.
            base.FilterActionLists(actionLists);

            actionLists.Add(new DesignerActionListWrapper(new SectionHtmlElementActionList(this.Designer.HtmlElement)));
        }

        internal static bool IsApplicable(string @class)
        {
            return CompiledLayoutRegex.SectionRegex.IsMatch(@class);
        }
    }
}
