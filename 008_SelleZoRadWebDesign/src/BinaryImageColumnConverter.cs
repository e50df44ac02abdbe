/*
 * Turns a grid binary image column into a template column for the designer. The view template
 * renders a binary-image control set up from the column's image settings. The edit template
 * renders a one-file upload limited to common image extensions. The base GetTemplateColumn copies
 * the shared settings and calls GetTemplateMarkup once for each template.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;

using SelleZo.Rad.Web.UI;  

namespace SelleZo.Rad.Web.Design
{
    public class BinaryImageColumnConverter : GridColumnConverter
    {
        public BinaryImageColumnConverter(GridBinaryImageColumn column)
            : base(column)
        { }

        public override GridTemplateColumn GetTemplateColumn()
        {
            GridTemplateColumn newColumn = base.GetTemplateColumn();

            // An empty DataField is copied unchanged, and in the view markup it drops the
            // DataValue binding.
            newColumn.DataField = BinaryImageColumn.DataField;
            newColumn.AllowFiltering = BinaryImageColumn.AllowFiltering;

            return newColumn;
        }

        protected override string GetTemplateMarkup(bool isEditTemplate)
        {
            if (!isEditTemplate)
            {
                // Placeholder {8} comes before the other attributes and holds the DataValue
                // binding, which is left out when DataField is empty. {0}, the unique name, serves
                // as both the ID suffix and the tooltip. Example: UniqueName "Photo" and DataField
                // "Pic" give ID="imgPhoto", ToolTip="Photo" and DataValue='<%# Eval("Pic") %>'.
                return string.Format(@"<telerik:RadBinaryImage ID=""img{0}"" runat=""server"" {8}
                    AlternateText=""{1}"" ToolTip=""{0}"" 
                    ImageAlign=""{2}"" Width=""{3}"" Height=""{4}"" AutoAdjustImageControlSize=""{5}""
                    SavedImageName=""{6}"" ResizeMode=""{7}"" />",
                                     BinaryImageColumn.UniqueName,
                                     BinaryImageColumn.AlternateText,
                                     BinaryImageColumn.ImageAlign,
                                     BinaryImageColumn.ImageWidth,
                                     BinaryImageColumn.ImageHeight,
                                     BinaryImageColumn.AutoAdjustImageControlSize,
                                     BinaryImageColumn.SavedImageName,
                                     BinaryImageColumn.ResizeMode,
                                     string.IsNullOrEmpty(BinaryImageColumn.DataField) ? string.Empty : "DataValue='<%# Eval(\"" + BinaryImageColumn.DataField + "\") %>'"
                                     );
            }
            else
            {
                // The allowed extensions are a fixed list here, not read from the column. Skin
                // attributes follow the same rule as in the attachment converter: they are written
                // only when embedded skins are off or the runtime skin is not "Default".
                return string.Format(@"<telerik:RadUpload ID=""RUC_{0}"" runat=""server"" 
                    InitialFileInputsCount=""1"" MaxFileInputsCount=""1""
                    AllowedFileExtensions="".gif, .jpg, .jpeg, .bmp, .png, .GIF, .JPG, .JPEG, .BMP, .PNG""
                    ControlObjectsVisibility=""None"" {1} {2}>
                    </telerik:RadUpload>"
                    , BinaryImageColumn.UniqueName
                    , BinaryImageColumn.Owner.OwnerGrid.EnableEmbeddedSkins ? string.Empty : "EnableEmbeddedSkins=\"false\""
                    , BinaryImageColumn.Owner.OwnerGrid.RuntimeSkin != "Default" ? "Skin=\"" + BinaryImageColumn.Owner.OwnerGrid.RuntimeSkin + "\"" : string.Empty);
            }
        }

        /// <summary>
        /// The cast holds because the constructor accepts only a GridBinaryImageColumn.
        /// </summary>
        protected GridBinaryImageColumn BinaryImageColumn
        {
            get { return (GridBinaryImageColumn)Column; }
        }
    }
}
