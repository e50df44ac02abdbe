/*
 * Marks an element whose class matches the section body pattern as a section body row, shown under
 * the alias Body. It turns on height resizing, which the section row base leaves unset, while the
 * base keeps moving, free resizing and content editing off.
 */
namespace SelleZo.Sequence.Forms.Design.Layouts
{
    internal sealed class SectionBodyHtmlElementDesignerExtension : SectionRowHtmlElementDesignerExtensionBase
    {
        internal SectionBodyHtmlElementDesignerExtension()
        {
        }

        internal override SectionRowHtmlElementType RowType
        {
            get { return SectionRowHtmlElementType.Body; }
        }

        internal override bool AllowHeightResize
        {
            get { return true; }
        }

        internal override bool SupportsTagAlias
        {
            get { return true; }
        }

        internal override string TagAlias
        {
            get { return "Body"; }
        }

        internal static bool IsApplicable(string @class)
        {
            return CompiledLayoutRegex.SectionBodyRegex.IsMatch(@class);
        }
    }
}
