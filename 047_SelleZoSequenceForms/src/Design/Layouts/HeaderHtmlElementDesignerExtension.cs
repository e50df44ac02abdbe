/*
 * Marks an element whose class matches the header pattern as a header layout row whose content can
 * be edited and which is shown under the alias Header.
 */
namespace SelleZo.Sequence.Forms.Design.Layouts
{
    internal sealed class HeaderHtmlElementDesignerExtension : LayoutRowHtmlElementDesignerExtensionBase
    {
        internal HeaderHtmlElementDesignerExtension()
        {
        }

        internal override LayoutRowHtmlElementType RowType
        {
            get { return LayoutRowHtmlElementType.Header; }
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

        /// <summary>
        /// Tested after the layout and section tests and before the footer test; the first match in
        /// that chain wins.
        /// </summary>
        internal static bool IsApplicable(string @class)
        {
            return CompiledLayoutRegex.HeaderRegex.IsMatch(@class);
        }
    }
}
