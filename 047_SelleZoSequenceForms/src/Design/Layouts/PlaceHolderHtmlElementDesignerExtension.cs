/*
 * Marks an element whose class matches the placeholder pattern as a placeholder row in a layout.
 * Unlike the base row, its content can be edited, and it is shown under the alias PlaceHolder. The
 * class passed to IsApplicable must not be null.
 */
namespace SelleZo.Sequence.Forms.Design.Layouts
{
    internal sealed class PlaceHolderHtmlElementDesignerExtension : LayoutRowHtmlElementDesignerExtensionBase
    {
        internal PlaceHolderHtmlElementDesignerExtension()
        {
        }

        internal override LayoutRowHtmlElementType RowType
        {
            get { return LayoutRowHtmlElementType.PlaceHolder; }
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
            get { return "PlaceHolder"; }
        }

        internal static bool IsApplicable(string @class)
        {
            return CompiledLayoutRegex.PlaceHolderRegex.IsMatch(@class);
        }
    }
}
