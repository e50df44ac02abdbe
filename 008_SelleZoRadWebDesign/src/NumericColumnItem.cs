/*
 * Models a numeric column at design time. It keeps the NumericType, loaded from and saved to the
 * runtime GridNumericColumn. Its template markup shows the value in an asp:Label in view mode and
 * edits it in a telerik:RadNumericTextBox in edit mode.
 */
using System;
using System.Text;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class NumericColumnItem : BoundColumnItem
    {
        public NumericColumnItem( GridNumericColumn runtimeColumn ) : base(runtimeColumn)
        {
            this.runtimeColumn = runtimeColumn;
        }

        /// <summary>
        /// The header is the data field name when set, otherwise "Numeric Column".
        /// </summary>
        protected override string GetDefaultHeaderText()
        {
            if ( !string.IsNullOrEmpty(DataField) )
                return DataField;

            return "Numeric Column";
        }

        /// <summary>
        /// Example for DataField "Price" in edit mode with NumericType Currency:
        /// &lt;telerik:RadNumericTextBox runat="server" ID="PriceRadNumericTextBox" DbValue='&lt;%#
        /// Bind("Price") %&gt;' Type="Currency"&gt;&lt;/telerik:RadNumericTextBox&gt;.
        /// </summary>
        protected override string GetTemplateContent( bool editMode )
        {
            StringBuilder sbScript = new StringBuilder();
            string telerikControlName = editMode ? "RadNumericTextBox" : "Label";
            string telerikTagPrefix = editMode ? "telerik" : "asp";

            sbScript.AppendFormat("<{0}:", telerikTagPrefix);
            sbScript.Append(telerikControlName);
            sbScript.Append(" runat=\"server\"");
            string dataField = ((GridBoundColumn)RuntimeColumn).DataField;

            // In view mode, DataField "Price" gives ID="PriceLabel" Text='<%# Eval("Price") %>'.
            // An empty data field leaves out both the ID and the binding.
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

                    // The edit control binds DbValue rather than Text, so the bound data keeps its
                    // number type.
                    sbScript.Append(" DbValue='<%# Bind(\"");
                }
                sbScript.Append(dataField);
                sbScript.Append("\"");
                sbScript.Append(") %>'");
            }

            // Type is written only in edit mode, even when no data field is set. AppendFormat
            // writes the enum member name, such as Type="Currency".
            if ( editMode )
            {
                sbScript.AppendFormat(" Type=\"{0}\"", NumericType);
            }

            sbScript.AppendFormat("></{0}:", telerikTagPrefix);
            sbScript.Append(telerikControlName);
            sbScript.Append(">");

            return sbScript.ToString();
        }

        public NumericType NumericType
        {
            get
            {
                return _numericType;
            }
            set
            {
                _numericType = value;
            }
        }

        public override void LoadColumnInfo()
        {
            base.LoadColumnInfo();

            GridNumericColumn column = (GridNumericColumn)RuntimeColumn;
            // NumericType is copied after the base load and before UpdateDisplayText runs.
            NumericType = column.NumericType;
            UpdateDisplayText();
        }

        public override void SaveColumnInfo()
        {
            base.SaveColumnInfo();

            GridNumericColumn column = (GridNumericColumn)RuntimeColumn;
            // Only NumericType is added to what the base saves.
            column.NumericType = NumericType;
        }

        private NumericType _numericType;
    }
}
