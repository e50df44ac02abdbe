/*
 * Marks an element whose class matches the footer pattern as a footer layout row whose content can
 * be edited and which the designer shows under the alias Footer.
 */
namespace SelleZo.Sequence.Forms.Design.Layouts
{
    internal sealed class FooterHtmlElementDesignerExtension : LayoutRowHtmlElementDesignerExtensionBase
    {
        internal FooterHtmlElementDesignerExtension()
        {
        }

        internal override LayoutRowHtmlElementType RowType
        {
            get { return LayoutRowHtmlElementType.Footer; }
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
            get { return "Footer"; }
        }

        /// <summary>
        /// Tested in LayoutFormDocumentDesignerExtension only after the layout, section, section
        /// header, section body and header tests all fail.
        /// </summary>
        internal static bool IsApplicable(string @class)
        {
            return CompiledLayoutRegex.FooterRegex.IsMatch(@class);
        }
    }
}
