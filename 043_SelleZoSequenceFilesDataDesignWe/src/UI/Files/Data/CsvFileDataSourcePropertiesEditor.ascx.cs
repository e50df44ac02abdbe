/*
 * Binds a CSV file definition's general settings (encoding, culture, field type, delimiters,
 * comment token and the header, quote and trim flags) to form controls. The definition is reached
 * through the hosting page when it implements IFileDataSourceEditor, and the control registers
 * itself with that editor on load. Pre-render pushes the definition into the controls on each
 * request, and the editor calls UpdateDataModel to write the controls back. Choosing fixed width
 * forces trimming on, disables the delimiter editor and clears the stored delimiters.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Files.Data.Csv;
using SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Csv;

namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data
{
    /// <summary>
    /// Represents a CSV File Data Source Properties Editor.
    /// </summary>
    public class CsvFileDataSourcePropertiesEditor : ComponentDesignerView<EntityDataModel>, IFileDataSourcePropertiesEditor
    {
        # region Designer Controls

        protected UpdatePanel DataSourcePropertiesUpdatePanel;

        protected FileDataSourceFormat FileFormatEditor;

        protected FileDataSourceEncoding FileEncodingEditor;

        protected Label FieldTypeLabel;

        protected RadioButtonList FieldTypeRadioButtonList;

        protected CsvFileDataSourceFieldDelimiters FileDelimitersEditor;

        protected Label CommentTokensLabel;

        protected Label CommentTokensDescription;

        protected TextBox CommentTokensTextBox;

        protected CheckBox FirstRowContainsHeaderCheckBox;

        protected CheckBox FieldEnclosedInQuotesCheckBox;

        protected CheckBox TrimWhiteSpacesCheckBox;

        /// <summary>
        /// Null when the page does not implement the interface. CsvFileDefinition below is null
        /// when any link is missing or the file definition is not a CsvFileDefinition.
        /// </summary>
        private IFileDataSourceEditor Editor => this.Page as IFileDataSourceEditor;

        private CsvFileDefinition CsvFileDefinition => Editor?.DataSourceDefinition?.FileDefinition as CsvFileDefinition;

        # endregion
        
        /// <summary>
        /// Writes nothing; values reach the definition through the explicit UpdateDataModel.
        /// </summary>
        public override void SaveTo(EntityDataModel component)
        {
        }

        /// <summary>
        /// Occurs when the server control is loaded into the <see cref="System.Web.UI.Page"/> object.
        /// </summary>
        /// <param name="e">An <see cref="System.EventArgs"/> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Registering lets the host editor call UpdateDataModel on this control later.
            Editor?.RegisterFileDataSourcePropertiesEditor(this);
        }

        /// <summary>
        /// Occurs on page pre-render.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (this.CsvFileDefinition != null)
            {
                // A definition with no encoding is shown as UTF-8.
                this.FileEncodingEditor.Encoding = this.CsvFileDefinition.Encoding ?? Encoding.UTF8;

                try
                {
                    // When the culture cannot be resolved, the format editor's culture is cleared
                    // and an error is shown if an IUIService is available.
                    this.FileFormatEditor.Culture = this.CsvFileDefinition.Culture ?? CultureInfo.CurrentCulture;
                }
                catch (CultureNotFoundException)
                {
                    this.FileFormatEditor.Culture = null;
                    this.GetService<IUIService>()?.ShowError(DesignRs.ExSelectedCultureNotFound);
                } 

                this.FirstRowContainsHeaderCheckBox.Checked = this.CsvFileDefinition.FirstRowContainsHeaders;
                this.FieldEnclosedInQuotesCheckBox.Checked = this.CsvFileDefinition.HasFieldsEnclosedInQuotes;
                this.TrimWhiteSpacesCheckBox.Checked = this.CsvFileDefinition.TrimWhiteSpaces;
                this.FieldTypeRadioButtonList.SelectedValue = this.CsvFileDefinition.FieldType.ToString();

                // Only the first comment token is shown. With no tokens the box keeps its previous
                // text.
                if (this.CsvFileDefinition?.CommentTokens?.Length > 0)
                {
                    this.CommentTokensTextBox.Text = this.CsvFileDefinition.CommentTokens[0];
                }

                this.FileDelimitersEditor.Enabled = this.CsvFileDefinition.FieldType == CsvFieldType.Delimited;
                if (this.FileDelimitersEditor.Enabled)
                {
                    // Delimiters are loaded into the editor only for delimited files.
                    this.FileDelimitersEditor.Delimiters = this.CsvFileDefinition.FieldDelimiters.ToList();
                }

                if (this.CsvFileDefinition.FieldType==CsvFieldType.FixedWidth)
                {
                    // Fixed-width files always trim, so the box is locked in the checked state.
                    this.TrimWhiteSpacesCheckBox.Checked = true;
                    this.TrimWhiteSpacesCheckBox.Enabled = false;
                }
            }
        }

        protected void OnFieldTypeRadioButtonListSelectedIndexChanged(object sender, EventArgs e)
        {
            // The comparison ignores case, and any value other than Delimited is treated as fixed
            // width.
            var isDelimited = this.FieldTypeRadioButtonList.SelectedValue.Equals(CsvFieldType.Delimited.ToString(), StringComparison.OrdinalIgnoreCase);

            this.FileDelimitersEditor.Enabled = isDelimited;
            if (!isDelimited)
            {
                this.TrimWhiteSpacesCheckBox.Checked = true;
                this.TrimWhiteSpacesCheckBox.Enabled = false;
            }
            else
            {
                this.TrimWhiteSpacesCheckBox.Enabled = true;
            }

            // The host editor updates the data model right away, so the new field type is stored
            // during this postback.
            Editor?.UpdateDataModel();
        }

        #region IFileDataSourcePropertiesEditor Members

        void IFileDataSourcePropertiesEditor.UpdateDataModel()
        {
            if (this.CsvFileDefinition != null)
            {
                this.CsvFileDefinition.Encoding = FileEncodingEditor.Encoding;
                this.CsvFileDefinition.Culture = FileFormatEditor.Culture;

                this.CsvFileDefinition.FirstRowContainsHeaders = this.FirstRowContainsHeaderCheckBox.Checked;
                this.CsvFileDefinition.HasFieldsEnclosedInQuotes = this.FieldEnclosedInQuotesCheckBox.Checked;
                this.CsvFileDefinition.TrimWhiteSpaces = this.TrimWhiteSpacesCheckBox.Checked;
                
                // Enum.Parse here is case-sensitive and throws if the selected value is not a
                // CsvFieldType name.
                var fieldType = (CsvFieldType)Enum.Parse(typeof(CsvFieldType), this.FieldTypeRadioButtonList.SelectedValue);
                this.CsvFileDefinition.FieldType = fieldType;

                if (fieldType == CsvFieldType.FixedWidth)
                {
                    // Fixed-width files keep no delimiters.
                    this.CsvFileDefinition.FieldDelimiters.Clear();
                }
                else if (this.FileDelimitersEditor.Delimiters.Count > 0)
                {
                    // A delimited file whose delimiter editor is empty keeps its existing
                    // delimiters, because the stored list is replaced only when the editor has
                    // entries.
                    this.CsvFileDefinition.FieldDelimiters.Clear();

                    foreach (var item in this.FileDelimitersEditor.Delimiters)
                    {
                        this.CsvFileDefinition.FieldDelimiters.Add(item);
                    }
                }

                // An empty box stores an empty array, not null. Whitespace is kept as a token,
                // since only empty text is checked. Tokens after the first, which are not shown,
                // are kept.
                var existingTokens = this.CsvFileDefinition.CommentTokens;
                this.CsvFileDefinition.CommentTokens = String.IsNullOrEmpty(this.CommentTokensTextBox.Text) ? new string[0] : new[] { this.CommentTokensTextBox.Text }.Concat(existingTokens?.Skip(1) ?? Enumerable.Empty<string>()).ToArray();
            }
        }

        #endregion
    }
}
