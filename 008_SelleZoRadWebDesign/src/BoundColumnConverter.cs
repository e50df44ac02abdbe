/*
 * Turns a plain bound grid column into a template column whose view template is a Label and whose
 * edit template is a TextBox. GetTemplateColumn adds the data field, the aggregate settings and
 * the filtering flag to what the base copies. GetTemplateMarkup builds the markup piece by piece,
 * binding one way with Eval for display and two ways with Bind for editing.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Text;

using SelleZo.Rad.Web.UI;  

namespace SelleZo.Rad.Web.Design
{
    public class BoundColumnConverter : GridColumnConverter
    {
        public BoundColumnConverter(GridBoundColumn column)
            : base(column)
        { }

        public override GridTemplateColumn GetTemplateColumn()
        {
            GridTemplateColumn newColumn = base.GetTemplateColumn();

            newColumn.DataField = BoundColumn.DataField;

            // The aggregate and its footer format string are copied here because the base class
            // does not copy them.
            newColumn.Aggregate = BoundColumn.Aggregate;
            newColumn.FooterAggregateFormatString = BoundColumn.FooterAggregateFormatString;

            newColumn.AllowFiltering = BoundColumn.AllowFiltering;

            return newColumn;
        }

        protected override string GetTemplateMarkup(bool isEditTemplate)
        {
            StringBuilder markup = new StringBuilder();

            string controlType = isEditTemplate ? "TextBox" : "Label";

            markup.Append("<asp:");
            markup.Append(controlType);
            markup.Append(" runat=\"server\"");

            // An empty DataField gives a bare control with no ID and no Text binding.
            string dataField = BoundColumn.DataField;

            if (dataField.Length > 0)
            {
                // The ID is the data field plus the control type. For example, DataField "Price"
                // gives ID="PriceLabel" with Text='<%# Eval("Price") %>' for display, and
                // ID="PriceTextBox" with Bind for editing.
                if (!isEditTemplate)
                {
                    markup.Append(" ID=\"");
                    markup.Append(dataField + "Label");
                    markup.Append("\"");

                    markup.Append(" Text='<%# Eval(\"");
                }
                else
                {
                    markup.Append(" ID=\"");
                    markup.Append(dataField + "TextBox");
                    markup.Append("\"");

                    markup.Append(" Text='<%# Bind(\"");
                }

                markup.Append(dataField);
                markup.Append("\""); // Concludes the Eval( or Bind(

                // A non-empty DataFormatString becomes the second argument to Eval or Bind. For
                // example, "{0:C}" gives Text='<%# Eval("Price", "{0:C}") %>'.
                if (!string.IsNullOrEmpty(BoundColumn.DataFormatString))
                {
                    markup.Append(", \"");
                    markup.Append(BoundColumn.DataFormatString);
                    markup.Append("\"");
                }

                markup.Append(") %>'");
            }

            // The closing sequence is always written, so the element closes even when no
            // attributes were added.
            markup.Append("></asp:");
            markup.Append(controlType);
            markup.Append(">");

            return markup.ToString();
        }

        /// <summary>
        /// The cast holds because the constructor accepts only a GridBoundColumn.
        /// </summary>
        protected GridBoundColumn BoundColumn
        {
            get { return (GridBoundColumn)Column; }
        }
    }
}
