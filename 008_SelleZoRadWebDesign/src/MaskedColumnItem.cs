/*
 * Models a masked-input column at design time. On top of the bound-column behaviour, it carries
 * the Mask, loaded from and saved to the runtime GridMaskedColumn. It also supplies template
 * markup: an asp:Label in view mode and a telerik:RadMaskedTextBox in edit mode.
 */
using System.Text;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class MaskedColumnItem : BoundColumnItem
    {
        public MaskedColumnItem( GridMaskedColumn runtimeColumn ) : base(runtimeColumn)
        {
        }

        /// <summary>
        /// The header is the data field name when one is set, such as "Phone". Otherwise it is
        /// "Masked Column".
        /// </summary>
        protected override string GetDefaultHeaderText()
        {
            if ( !string.IsNullOrEmpty(DataField) )
                return DataField;

            return "Masked Column";
        }

        /// <summary>
        /// For DataField "Phone", view mode yields &lt;asp:Label runat="server" ID="PhoneLabel"
        /// Text='&lt;%# Eval("Phone") %&gt;'&gt;&lt;/asp:Label&gt;. Edit mode yields
        /// &lt;telerik:RadMaskedTextBox runat="server" ID="PhoneRadMaskedTextBox" Text='&lt;%#
        /// Bind("Phone") %&gt;'&gt;&lt;/telerik:RadMaskedTextBox&gt;.
        /// </summary>
        protected override string GetTemplateContent( bool editMode )
        {
            StringBuilder sbScript = new StringBuilder();
            string telerikControlName = editMode ? "RadMaskedTextBox" : "Label";
            string telerikTagPrefix = editMode ? "telerik" : "asp";

            sbScript.AppendFormat("<{0}:", telerikTagPrefix);
            sbScript.Append(telerikControlName);
            sbScript.Append(" runat=\"server\"");
            string dataField = ((GridBoundColumn)RuntimeColumn).DataField;

            // With an empty data field, neither ID nor Text is written, which leaves an unbound
            // control.
            if ( dataField.Length != 0 )
            {
                if ( !editMode )
                {
                    sbScript.Append(" ID=\"");
                    sbScript.Append(dataField + "Label");
                    sbScript.Append("\"");

                    sbScript.Append(" Text='<%# Eval(\"");
                }
                else
                {
                    sbScript.Append(" ID=\"");
                    sbScript.Append(dataField + telerikControlName);
                    sbScript.Append("\"");

                    // Edit mode uses Bind so that the edited value flows back on update; view mode
                    // only reads it with Eval.
                    sbScript.Append(" Text='<%# Bind(\"");
                }
                sbScript.Append(dataField);
                sbScript.Append("\"");
                sbScript.Append(") %>'");
            }

            sbScript.AppendFormat("></{0}:", telerikTagPrefix);
            sbScript.Append(telerikControlName);
            sbScript.Append(">");

            return sbScript.ToString();
        }

        public string Mask
        {
            get
            {
                return _mask;
            }
            set
            {
                _mask = value;
            }
        }

        public override void LoadColumnInfo()
        {
            base.LoadColumnInfo();

            GridMaskedColumn column = (GridMaskedColumn)RuntimeColumn;
            Mask = column.Mask;
            UpdateDisplayText();
        }

        public override void SaveColumnInfo()
        {
            base.SaveColumnInfo();

            GridMaskedColumn column = (GridMaskedColumn)RuntimeColumn;
            column.Mask = Mask;
        }

        private string _mask;
    }
}
