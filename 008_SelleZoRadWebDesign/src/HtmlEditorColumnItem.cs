/*
 * Supplies the designer item and the palette node for HTML-editor columns. The item reuses
 * bound-column behaviour but sets its own default header and cannot be turned into a template
 * column. The node creates a new item and loads its column info.
 */
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class HtmlEditorColumnItem : BoundColumnItem
    {
        public HtmlEditorColumnItem( GridHTMLEditorColumn runtimeColumn ) : base(runtimeColumn)
        {
        }

        protected override string GetDefaultHeaderText()
        {
            string text = base.GetDefaultHeaderText();
            // An empty base header or "Bound Column" becomes "HTMLEditor Column". Any other text,
            // such as a data field name, is kept as it is.
            if ( string.IsNullOrEmpty(text) || text.Equals("Bound Column") )
                return "HTMLEditor Column";

            return text;
        }

        public override bool CanBeTempletized
        {
            get
            {
                return false;
            }
        }

        public override GridTemplateColumn GetTemplateColumn( RadGrid radGrid )
        {
            // Returns an empty template column without calling the base. CanBeTempletized is
            // false, so this is a fallback only.
            return new GridTemplateColumn();
        }
    }

    internal class HtmlEditorColumnNode : AvailableColumnNode
    {
        public HtmlEditorColumnNode()
            : base("HtmlEditor Column", 14)
        {
        }

        public override ColumnItem CreateColumn()
        {
            HtmlEditorColumnItem column = new HtmlEditorColumnItem(new GridHTMLEditorColumn());
            column.LoadColumnInfo();

            return column;
        }
    }
}
