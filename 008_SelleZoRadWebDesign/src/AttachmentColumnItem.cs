/*
 * Copies an attachment grid column's settings into designer-editable properties and writes them
 * back. LoadColumnInfo reads every setting from the wrapped GridAttachmentColumn and then
 * refreshes the display text. SaveColumnInfo pushes the same set back onto the column. Both
 * methods run the base version first, so the shared column settings are handled before the
 * attachment-specific ones.
 */
using System.Web.UI;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class AttachmentColumnItem : ColumnItem
    {
        public string DataSourceID { get; set; }

        /// <summary>
        /// Declared with new, so it hides the inherited member of the same name. The value lives in
        /// this item and reaches the column only through LoadColumnInfo and SaveColumnInfo.
        /// </summary>
        public new string[] AllowedFileExtensions { get; set; }

        public int MaxFileSize { get; set; }

        public GridButtonColumnType ButtonType { get; set; }

        public string ButtonCssClass { get; set; }

        public string[] AttachmentKeyFields { get; set; }

        public string AttachmentDataField { get; set; }

        public string DataTextField { get; set; }

        public string DataTextFormatString { get; set; }

        public string ButtonText { get; set; }

        public string FileNameTextField { get; set; }

        public string FileNameTextFormatString { get; set; }

        public string FileName { get; set; }

        public string ImageUrl { get; set; }

        /// <summary>
        /// Always false, so this item never offers conversion to a template column.
        /// </summary>
        public override bool CanBeTempletized
        {
            get { return false; }
        }

        /// <summary>
        /// Also hides an inherited member. It is copied to and from the column's AllowFiltering
        /// together with the other attachment settings.
        /// </summary>
        public new bool AllowFiltering { get; set; }

        /// <summary>
        /// Passes the runtime column and the AttachmentColumn item type to the base. The base keeps
        /// the column as RuntimeColumn, which both copy methods cast back.
        /// </summary>
        public AttachmentColumnItem(GridAttachmentColumn attachmentColumn)
            : base(attachmentColumn, GridItemTypes.AttachmentColumn)
        {
        }

        protected override string GetDefaultHeaderText()
        {
            return "Attachment Column";
        }

        public override void LoadColumnInfo()
        {
            base.LoadColumnInfo();

            // The cast throws if RuntimeColumn is not a GridAttachmentColumn. The constructor's
            // parameter type ensures the column is one.
            var column = (GridAttachmentColumn)RuntimeColumn;
            DataSourceID = column.DataSourceID;
            AllowedFileExtensions = column.AllowedFileExtensions;
            MaxFileSize = column.MaxFileSize;
            ButtonType = column.ButtonType;
            ButtonCssClass = column.ButtonCssClass;
            AttachmentKeyFields = column.AttachmentKeyFields;
            AttachmentDataField = column.AttachmentDataField;
            DataTextField = column.DataTextField;
            DataTextFormatString = column.DataTextFormatString;
            // The column's Text property is exposed here as ButtonText, and SaveColumnInfo writes
            // it back to Text.
            ButtonText = column.Text;
            FileNameTextField = column.FileNameTextField;
            FileNameTextFormatString = column.FileNameTextFormatString;
            FileName = column.FileName;
            ImageUrl = column.ImageUrl;
            AllowFiltering = column.AllowFiltering;

            // Runs after all fields are copied, so the display text reflects the loaded values.
            UpdateDisplayText();
        }

        public override void SaveColumnInfo()
        {
            // The base saves first, then the attachment-specific values overwrite the matching
            // column settings.
            base.SaveColumnInfo();

            var column = (GridAttachmentColumn)RuntimeColumn;
            column.DataSourceID = DataSourceID;
            column.AllowedFileExtensions = AllowedFileExtensions;
            column.MaxFileSize = MaxFileSize;
            column.ButtonType = ButtonType;
            column.ButtonCssClass = ButtonCssClass;
            column.AttachmentKeyFields = AttachmentKeyFields;
            column.AttachmentDataField = AttachmentDataField;
            column.DataTextField = DataTextField;
            column.DataTextFormatString = DataTextFormatString;
            column.Text = ButtonText;
            column.FileNameTextField = FileNameTextField;
            column.FileNameTextFormatString = FileNameTextFormatString;
            column.FileName = FileName;
            column.ImageUrl = ImageUrl;
            column.AllowFiltering = AllowFiltering;
        }
    }
}
