/*
 * Gives each row kind that sits directly in a layout its shared designer behavior. Content editing
 * and free resizing are switched off, and concrete subclasses state which row type they are.
 * Whether the element counts as a layout row is read from its class attribute on each query, and
 * that single test decides two things. A matching row cannot be moved and gets the layout-row
 * action list; a non-matching element can be moved and gets no such list.
 */
namespace SelleZo.Sequence.Forms.Design.Layouts
{
    using SelleZo.Sequence.Forms.Design.Wrappers;
    using System.Collections.Generic;

    internal abstract class LayoutRowHtmlElementDesignerExtensionBase : LayoutHtmlElementDesignerExtensionBase
    {
        /// <summary>
        /// The row type is reported to LayoutHtmlElementNode and to the action list, which use it
        /// to keep headers first and footers last.
        /// </summary>
        internal abstract LayoutRowHtmlElementType RowType
        {
            get;
        }

        protected LayoutRowHtmlElementDesignerExtensionBase()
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
            get { return !this.IsLayoutRow; }
        }

        /// <summary>
        /// Width and height resizing are declared supported, but their Allow values are left to the
        /// base or to a subclass.
        /// </summary>
        internal override bool SupportsAllowWidthResize
        {
            get { return true; }
        }

        internal override bool SupportsAllowHeightResize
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

        internal override bool HasActionListsExplicit
        {
            get { return this.IsLayoutRow; }
        }

        private bool IsLayoutRow
        {
            get
            {
                var designer = this.Designer;
                if (designer != null)
                {
                    // The class is re-read on each query, so a change to the attribute takes
                    // effect on the next one. A missing attribute yields false.
                    string @class = designer.FormElement.GetAttribute("class");
                    return @class != null && CompiledLayoutRegex.LayoutRowRegex.IsMatch(@class);
                }

                return false;
            }
        }

        internal override void FilterActionLists(IList<DesignerActionListWrapper> actionLists)
        {
            base.FilterActionLists(actionLists);

            if (this.IsLayoutRow)
            {
                actionLists.Add(new DesignerActionListWrapper(new LayoutRowHtmlElementActionList(
                    this.Designer.HtmlElement, this)));
            }
        }
    }
}
