/*
 * Edits the format settings of a CSV file written by a file-writer activity: encoding, culture,
 * header row, whitespace trimming, and whether fields are delimited or fixed width. OnPreRender
 * loads the controls once, guarded by Initialized, from the definition held by the shared
 * FileWriterActivityEditor. The field-type radio list keeps that definition and the dependent
 * controls in step as the user switches. UpdateActivityDefinition writes the controls back to the
 * shared definition and, when the activity is editable, saves it and copies the definition and
 * file name onto the activity.
 */
using System;
using System.Globalization;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.Files;
using SelleZo.Sequence.Files.Data.Csv;
using System.Linq;
using SelleZo.Sequence.Files.Data.Activities;

namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Activities.Csv
{
    public class CsvFileWriterPropertiesEditor : FileWriterActivityDesignerView, IWorkflowElementDesignerView<SelleZo.Sequence.Activity>, IFileWriterPropertiesEditor
    {
        protected UpdatePanel DataSourcePropertiesUpdatePanel;
        protected FileDataSourceFormat FileFormatEditor;
        protected FileDataSourceEncoding FileEncodingEditor;
        protected Label FieldTypeLabel;
        protected RadioButtonList FieldTypeRadioButtonList;
        protected CsvFileWriterFieldDelimiters FileDelimitersEditor;
        protected CheckBox FirstRowContainsHeaderCheckBox;
        protected CheckBox FieldEnclosedInQuotesCheckBox;
        protected CheckBox TrimWhiteSpacesCheckBox;

        /// <summary>
        /// The shared editor's file definition viewed as CSV; it is null when the editor holds
        /// another kind of definition.
        /// </summary>
        private CsvFileDefinition CsvFileDefinition
        {
            get { return this.FileWriterActivityEditor.FileDataSourceDefinition.FileDefinition as CsvFileDefinition; }
        }

        #region IFileWriterPropertiesEditor Members

        public void UpdateActivityDefinition(SelleZo.Sequence.Activity workflowElement)
        {
            var activity = workflowElement as FileWriterActivity;

            // The settings always go to the editor's shared definition; in read-only mode the
            // activity is left as it is.
            CsvFileDefinition definition = this.FileWriterActivityEditor.FileDataSourceDefinition.FileDefinition as CsvFileDefinition;

            definition.Encoding = FileEncodingEditor.Encoding;
            definition.Culture = FileFormatEditor.Culture;
            definition.FirstRowContainsHeaders = FirstRowContainsHeaderCheckBox.Checked;
            definition.TrimWhiteSpaces = TrimWhiteSpacesCheckBox.Checked;
            // The radio list value is parsed as a CsvFieldType member name.
            var fieldType = (CsvFieldType) Enum.Parse(typeof (CsvFieldType), FieldTypeRadioButtonList.SelectedValue);
            definition.FieldType = fieldType;

            // Fixed-width files drop every delimiter. A delimited file keeps only the first
            // delimiter from the editor, and if none is chosen its existing delimiters stay as
            // they were.
            if (fieldType == CsvFieldType.FixedWidth)
            {
                definition.FieldDelimiters.Clear();
            }
            else if (FileDelimitersEditor.Delimiters.Count > 0)
            {
                definition.FieldDelimiters.Clear();
                definition.FieldDelimiters.Add(FileDelimitersEditor.Delimiters.First());
            }

            if (!workflowElement.IsReadOnly)
            {
                // Normal save
                SaveTo(workflowElement);
                // These assignments follow SaveTo, so the activity ends up holding the shared
                // editor's file definition and file name.
                activity.FileDataSourceDefinition.FileDefinition = FileWriterActivityEditor.FileDataSourceDefinition.FileDefinition;
                activity.FileDataSourceDefinition.FileName = FileWriterActivityEditor.FileDataSourceDefinition.FileName;
            }
        }

        #endregion

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Initialize editor
            if (!Initialized)
            {
                // Set FileDataSourceEncoding editor
                FileEncodingEditor.Encoding = CsvFileDefinition.Encoding ?? Encoding.UTF8;

                // Set FileDataSourceFormat editor
                try
                {
                    // A missing encoding defaults to UTF-8 and a missing culture to the current
                    // culture. If the culture cannot be set, the format editor gets null and the
                    // error is shown through IUIService when that service is available.
                    FileFormatEditor.Culture = CsvFileDefinition.Culture ?? CultureInfo.CurrentCulture;
                }
                catch (CultureNotFoundException)
                {
                    FileFormatEditor.Culture = null;
                    GetService<IUIService>()?.ShowError(DesignRs.ExSelectedCultureNotFound);
                }

                // Set other properties
                FirstRowContainsHeaderCheckBox.Checked = CsvFileDefinition.FirstRowContainsHeaders;
                TrimWhiteSpacesCheckBox.Checked = CsvFileDefinition.TrimWhiteSpaces;
                FieldTypeRadioButtonList.SelectedValue = CsvFileDefinition.FieldType.ToString();
                // The assignment inside the condition both enables the delimiter editor and
                // decides whether to load it, so delimiters are loaded only for delimited files.
                if ((FileDelimitersEditor.Enabled = CsvFileDefinition.FieldType == CsvFieldType.Delimited))
                {
                    FileDelimitersEditor.Delimiters = CsvFileDefinition.FieldDelimiters.ToList();
                }

                // Fixed width file does not allow trimming
                if (CsvFileDefinition.FieldType == CsvFieldType.FixedWidth)
                {
                    // Overrides the TrimWhiteSpaces value loaded just above.
                    TrimWhiteSpacesCheckBox.Checked = true;
                    TrimWhiteSpacesCheckBox.Enabled = false;
                }

                // Set flag true
                Initialized = true;
            }
        }

        protected void OnFieldTypeRadioButtonListSelectedIndexChanged(object sender, EventArgs e)
        {
            // Any value other than "Delimited", compared ignoring case, counts as fixed width, and
            // the definition is updated at once rather than waiting for UpdateActivityDefinition.
            var isDelimited = FieldTypeRadioButtonList.SelectedValue.Equals("Delimited", StringComparison.OrdinalIgnoreCase);
            CsvFileDefinition.FieldType = isDelimited ? CsvFieldType.Delimited : CsvFieldType.FixedWidth;

            FileDelimitersEditor.Enabled = isDelimited;
            if (!isDelimited)
            {
                // Fixed width file does not allow trimming
                TrimWhiteSpacesCheckBox.Checked = true;
                TrimWhiteSpacesCheckBox.Enabled = false;
                return;
            }

            // Switching back to delimited re-enables trimming but leaves the checked state alone,
            // which after fixed width is checked.
            TrimWhiteSpacesCheckBox.Enabled = true;
        }
    }
}
