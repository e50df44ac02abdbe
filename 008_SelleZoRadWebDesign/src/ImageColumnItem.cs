/*
 * Models an image column at design time. LoadColumnInfo copies the runtime GridImageColumn's
 * image, alternate text, alignment, size and data-binding settings into properties, and
 * SaveColumnInfo writes them back. GetTemplateColumn builds an asp:Image item template from the
 * same values. For both alternate text and image URL, a data-bound field takes precedence over the
 * literal value. Alignment, width and height are written only when they differ from their unset
 * values.
 */
using System;
using System.Text;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class ImageColumnItem : ColumnItem
    {
        #region Properties
        public string AlternateText
        {
            get;
            set;
        }

        public string ImageUrl
        {
            get;
            set;
        }

        public ImageAlign ImageAlign
        {
            get;
            set;
        }

        public string DataAlternateTextField
        {
            get;
            set;
        }

        public string DataAlternateTextFormatString
        {
            get;
            set;
        }

        public string[] DataImageUrlFields
        {
            get;
            set;
        }

        public string DataImageUrlFormatString
        {
            get;
            set;
        }

        public Unit ImageWidth
        {
            get;
            set;
        }

        public Unit ImageHeight
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Both this item and ImageColumnNode pass 15 as the second base argument.
        /// </summary>
        public ImageColumnItem( GridImageColumn imageColumn ) : base(imageColumn, 15)
        {
        }

        protected override string GetDefaultHeaderText()
        {
            return "Image Column";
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
            sbScript.Append("<asp:Image");
            sbScript.Append(" runat=\"server\"");
            // The image control's ID is the UniqueName of the template column returned by the base
            // call.
            sbScript.AppendFormat(" ID=\"{0}\"", templateColumn.UniqueName);
            // Example: field "Title" with format "Photo of {0}" gives AlternateText='<%#
            // DataBinder.Eval(Container, "DataItem.Title", "Photo of {0}") %>'. Without a field, a
            // non-empty AlternateText is written literally. With neither, the attribute is left
            // out.
            if ( DataAlternateTextField.Length != 0 )
            {
                sbScript.Append(" AlternateText='<%# DataBinder.Eval(Container, \"DataItem.");
                sbScript.Append(DataAlternateTextField);
                sbScript.Append("\"");
                if ( DataAlternateTextFormatString.Length != 0 )
                {
                    sbScript.Append(", \"");
                    sbScript.Append(DataAlternateTextFormatString);
                    sbScript.Append("\"");
                }
                sbScript.Append(") %>'");
            }
            else if ( !string.IsNullOrEmpty(AlternateText) )
            {
                sbScript.Append(" AlternateText=\"");
                sbScript.Append(AlternateText);
                sbScript.Append("\"");
            }
            // Only the first URL field is bound. The format argument is added only when the format
            // string is non-empty, and a literal ImageUrl is used only when no field is given.
            if ( DataImageUrlFields.Length != 0 )
            {
                sbScript.Append(" ImageUrl='<%# DataBinder.Eval(Container, \"DataItem.");
                sbScript.Append(DataImageUrlFields[0]);
                sbScript.Append("\"");
                if ( !string.IsNullOrEmpty(DataImageUrlFormatString) )
                {
                    sbScript.Append(", \"");
                    sbScript.Append(DataImageUrlFormatString);
                    sbScript.Append("\"");
                }
                sbScript.Append(") %>'");
            }
            else if ( !string.IsNullOrEmpty(ImageUrl) )
            {
                sbScript.Append(" ImageUrl=\"");
                sbScript.Append(ImageUrl);
                sbScript.Append("\"");
            }
            // Enum.GetName writes the member name, so ImageAlign.Middle becomes
            // ImageAlign="Middle".
            if ( ImageAlign != ImageAlign.NotSet )
            {
                sbScript.Append(" ImageAlign=\"");
                sbScript.Append(Enum.GetName(typeof(ImageAlign), ImageAlign));
                sbScript.Append("\"");
            }
            // Unit is appended through its string form, so Unit.Pixel(120) gives Width="120px".
            // Unit.Empty leaves the attribute out.
            if ( ImageWidth != Unit.Empty )
            {
                sbScript.Append(" Width=\"");
                sbScript.Append(ImageWidth);
                sbScript.Append("\"");
            }
            if ( ImageHeight != Unit.Empty )
            {
                sbScript.Append(" Height=\"");
                sbScript.Append(ImageHeight);
                sbScript.Append("\"");
            }
            sbScript.Append("></asp:Image>");
            templateColumn.ItemTemplate = GetTemplate(radGrid, sbScript.ToString());

            return templateColumn;
        }

        public override void LoadColumnInfo()
        {
            base.LoadColumnInfo();

            GridImageColumn column = (GridImageColumn)RuntimeColumn;
            AlternateText = column.AlternateText;
            ImageUrl = column.ImageUrl;
            ImageAlign = column.ImageAlign;
            ImageHeight = column.ImageHeight;
            ImageWidth = column.ImageWidth;
            DataAlternateTextField = column.DataAlternateTextField;
            DataAlternateTextFormatString = column.DataAlternateTextFormatString;
            DataImageUrlFields = column.DataImageUrlFields;
            DataImageUrlFormatString = column.DataImageUrlFormatString;

            // Runs only after every property has been copied from the runtime column.
            UpdateDisplayText();
        }

        public override void SaveColumnInfo()
        {
            // The base settings are saved first, then the nine image settings.
            base.SaveColumnInfo();

            GridImageColumn column = (GridImageColumn)RuntimeColumn;
            column.AlternateText = AlternateText;
            column.ImageUrl = ImageUrl;
            column.ImageAlign = ImageAlign;
            column.ImageHeight = ImageHeight;
            column.ImageWidth = ImageWidth;
            column.DataAlternateTextField = DataAlternateTextField;
            column.DataAlternateTextFormatString = DataAlternateTextFormatString;
            column.DataImageUrlFields = DataImageUrlFields;
            column.DataImageUrlFormatString = DataImageUrlFormatString;
        }
    }
}
