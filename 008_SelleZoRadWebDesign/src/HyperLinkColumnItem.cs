/*
 * Models a hyperlink column at design time. LoadColumnInfo copies the runtime
 * GridHyperLinkColumn's text, URL, format and target settings into fields, the editor changes them
 * through properties, and SaveColumnInfo writes them back. GetTemplateColumn turns the same fields
 * into an asp:HyperLink item template. Where a data field is set it binds with DataBinder.Eval;
 * otherwise it falls back to the literal value. The fields are null until LoadColumnInfo runs, so
 * that call must come before template generation.
 */
using System.Text;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class HyperLinkColumnItem : ColumnItem
    {
        public HyperLinkColumnItem( GridHyperLinkColumn runtimeColumn ) : base(runtimeColumn, 8)
        {
        }

        /// <summary>
        /// The header is the literal anchor text when one is set. For example, Text "Details" gives
        /// the header "Details". Otherwise the header is "HyperLink Column".
        /// </summary>
        protected override string GetDefaultHeaderText()
        {
            if ( !string.IsNullOrEmpty(_anchorText) )
                return _anchorText;

            return "HyperLink Column";
        }

        public override bool CanBeTempletized
        {
            get
            {
                return true;
            }
        }

        public override GridTemplateColumn GetTemplateColumn( RadGrid radGrid )
        {
            GridTemplateColumn templateColumn = base.GetTemplateColumn(radGrid);

            StringBuilder sbScript = new StringBuilder();
            sbScript.Append("<asp:HyperLink");
            sbScript.Append(" runat=\"server\"");
            // A data text field takes precedence over literal text. Example: field "Name" with
            // format "Open {0}" gives Text='<%# DataBinder.Eval(Container, "DataItem.Name", "Open
            // {0}") %>'. With no format string, the third argument is left out.
            if ( _anchorDataTextField.Length != 0 )
            {
                sbScript.Append(" Text='<%# DataBinder.Eval(Container, \"DataItem.");
                sbScript.Append(_anchorDataTextField);
                sbScript.Append("\"");
                if ( _anchorDataTextFormatString.Length != 0 )
                {
                    sbScript.Append(", \"");
                    sbScript.Append(_anchorDataTextFormatString);
                    sbScript.Append("\"");
                }
                sbScript.Append(") %>'");
            }
            else
            {
                // The literal text goes inside double quotes exactly as stored.
                sbScript.Append(" Text=\"");
                sbScript.Append(_anchorText);
                sbScript.Append("\"");
            }
            // Only the first name in the URL field array is bound. For example, fields {"ID",
            // "Cat"} with format "page.aspx?id={0}" give DataBinder.Eval(Container, "DataItem.ID",
            // "page.aspx?id={0}"). An empty array falls back to the literal NavigateUrl.
            if ( _dataUrlFields.Length != 0 )
            {
                sbScript.Append(" NavigateUrl='<%# DataBinder.Eval(Container, \"DataItem.");
                sbScript.Append(_dataUrlFields[0]);
                sbScript.Append("\"");
                if ( _dataUrlFormatString.Length != 0 )
                {
                    sbScript.Append(", \"");
                    sbScript.Append(_dataUrlFormatString);
                    sbScript.Append("\"");
                }
                sbScript.Append(") %>'");
            }
            else
            {
                sbScript.Append(" NavigateUrl=\"");
                sbScript.Append(_url);
                sbScript.Append("\"");
            }
            // The Target attribute is written only when a target is set.
            if ( _target.Length != 0 )
            {
                sbScript.Append(" Target=\"");
                sbScript.Append(_target);
                sbScript.Append("\"");
            }
            sbScript.Append("></asp:HyperLink>");
            // The finished markup string is passed, together with the grid, to the base
            // GetTemplate, which produces the item template.
            templateColumn.ItemTemplate = GetTemplate(radGrid, sbScript.ToString());

            return templateColumn;
        }

        public override void LoadColumnInfo()
        {
            base.LoadColumnInfo();

            GridHyperLinkColumn column = (GridHyperLinkColumn)RuntimeColumn;
            _anchorText = column.Text;
            _anchorDataTextField = column.DataTextField;
            _anchorDataTextFormatString = column.DataTextFormatString;
            _url = column.NavigateUrl;
            _dataUrlFields = column.DataNavigateUrlFields;
            _dataUrlFormatString = column.DataNavigateUrlFormatString;
            _target = column.Target;
            // Runs after all fields are copied, so it sees the loaded values.
            UpdateDisplayText();
        }

        public override void SaveColumnInfo()
        {
            base.SaveColumnInfo();

            // Writes back the same seven values that LoadColumnInfo read.
            GridHyperLinkColumn column = (GridHyperLinkColumn)RuntimeColumn;
            column.Text = _anchorText;
            column.DataTextField = _anchorDataTextField;
            column.DataTextFormatString = _anchorDataTextFormatString;
            column.NavigateUrl = _url;
            column.DataNavigateUrlFields = _dataUrlFields;
            column.DataNavigateUrlFormatString = _dataUrlFormatString;
            column.Target = _target;
        }

        #region Properties
        public string AnchorDataTextField
        {
            get
            {
                return _anchorDataTextField;
            }
            set
            {
                _anchorDataTextField = value;
            }
        }

        public string AnchorDataTextFormatString
        {
            get
            {
                return _anchorDataTextFormatString;
            }
            set
            {
                _anchorDataTextFormatString = value;
            }
        }

        public string AnchorText
        {
            get
            {
                return _anchorText;
            }
            set
            {
                _anchorText = value;
                // Only the anchor text setter refreshes the display text; the other setters just
                // store their value.
                UpdateDisplayText();
            }
        }

        /// <summary>
        /// The array is kept by reference, so changes a caller makes to it later show up here and
        /// reach the runtime column on save.
        /// </summary>
        public string[] DataUrlFields
        {
            get
            {
                return _dataUrlFields;
            }
            set
            {
                _dataUrlFields = value;
            }
        }

        public string DataUrlFormatString
        {
            get
            {
                return _dataUrlFormatString;
            }
            set
            {
                _dataUrlFormatString = value;
            }
        }

        public string Target
        {
            get
            {
                return _target;
            }
            set
            {
                _target = value;
            }
        }

        public string Url
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }
        #endregion

        /// <summary>
        /// These fields mirror the runtime column between load and save.
        /// </summary>
        private string _anchorDataTextField;
        private string _anchorDataTextFormatString;
        private string _anchorText;
        private string[] _dataUrlFields;
        private string _dataUrlFormatString;
        private string _target;
        private string _url;
    }
}
