/*
 * Provides the designer item and the palette node for template columns. The item only supplies the
 * default header "Template Column". The node creates a new GridTemplateColumn, wraps it and loads
 * its column info.
 */
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class TemplateColumnItem : ColumnItem
    {
        public TemplateColumnItem( GridTemplateColumn runtimeColumn ) : base(runtimeColumn, 9)
        {
        }

        protected override string GetDefaultHeaderText()
        {
            return "Template Column";
        }
    }
    
    internal class TemplateNode : AvailableColumnNode
    {
        public TemplateNode() : base("Template Column", 9)
        {
        }

        public override ColumnItem CreateColumn()
        {
            TemplateColumnItem column = new TemplateColumnItem(new GridTemplateColumn());
            column.LoadColumnInfo();

            return column;
        }
    }
}
