/*
 * Marks an element whose class matches the section header pattern as a section header row, shown
 * under the alias Header. Unlike the section row base and the body, it allows its content to be
 * edited, while moving and free resizing stay off.
 */
namespace SelleZo.Sequence.Forms.Design.Layouts
{
    internal sealed class SectionHeaderHtmlElementDesignerExtension : SectionRowHtmlElementDesignerExtensionBase
    {
        internal SectionHeaderHtmlElementDesignerExtension()
        {
        }

        internal override SectionRowHtmlElementType RowType
        {
            get { return SectionRowHtmlElementType.Header; }
        }

        internal override bool AllowContentEdit
        {
            get { return true; }
        }

        internal override bool SupportsTagAlias
        {
            get { return true; }
        }

        internal override string TagAlias
        {
            get { return "Header"; }
        }

        internal static bool IsApplicable(string @class)
        {
            return CompiledLayoutRegex.SectionHeaderRegex.IsMatch(@class);
        }
    }
}
