/*
 * Holds the behavior shared by rows inside a section: content editing, moving and free resizing
 * are off. Width and height resizing are declared supported, with their Allow values left to the
 * base or to a subclass. Subclasses name their row type, which SectionHtmlElementNode reads
 * through the extension lookup.
 */
namespace SelleZo.Sequence.Forms.Design.Layouts
{
    internal abstract class SectionRowHtmlElementDesignerExtensionBase : LayoutHtmlElementDesignerExtensionBase
    {
        internal abstract SectionRowHtmlElementType RowType
        {
            get;
        }

        protected SectionRowHtmlElementDesignerExtensionBase()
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
    }
}
