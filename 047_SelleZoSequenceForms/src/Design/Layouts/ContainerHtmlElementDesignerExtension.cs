/*
 * Describes how the designer treats an element recognised as a layout container. It reports
 * support for content editing, width resizing, height resizing, overall resizing and a tag alias,
 * but allows only height resizing. It also adds a container action list to the element's actions.
 */
namespace SelleZo.Sequence.Forms.Design.Layouts
{
    using System.Collections.Generic;

    internal sealed class ContainerHtmlElementDesignerExtension : LayoutHtmlElementDesignerExtensionBase
    {
        internal ContainerHtmlElementDesignerExtension()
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
            get { return "Container"; }
        }

        internal override bool HasActionListsExplicit
        {
            get { return true; }
        }

        /// <summary>
        /// Keeps the lists supplied by the base class and appends one wrapping a
        /// ContainerHtmlElementActionList, which offers the Add Row action for this designer's
        /// element.
        /// </summary>
        internal override void FilterActionLists(IList<DesignerActionListWrapper> actionLists)
        {
            base.FilterActionLists(actionLists);
            actionLists.Add(new DesignerActionListWrapper(new ContainerHtmlElementActionList(this.Designer.HtmlElement)));
        }

        /// <summary>
        /// LayoutFormDocumentDesignerExtension tests this apart from its other extension tests, so
        /// a container extension can sit on an element alongside another layout extension.
        /// </summary>
        internal static bool IsApplicable(string @class)
        {
            return CompiledLayoutRegex.ContainerRegex.IsMatch(@class);
        }
    }
}
