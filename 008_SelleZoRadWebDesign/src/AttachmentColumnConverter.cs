/*
 * Turns a grid attachment column into an equivalent template column for the designer.
 * GetTemplateColumn lets the base class copy the shared column settings and build both templates,
 * then sets the data field and the filtering flag. The base calls GetTemplateMarkup once for the
 * view template and once for the edit template, so this class only supplies those two markup
 * strings.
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
    public class AttachmentColumnConverter : GridColumnConverter
    {
        public AttachmentColumnConverter(GridAttachmentColumn column)
            : base(column)
        { }

        public override GridTemplateColumn GetTemplateColumn()
        {
            GridTemplateColumn newColumn = base.GetTemplateColumn();

            // The data field falls back to FileNameTextField only when DataTextField is null or
            // empty.
            newColumn.DataField = string.IsNullOrEmpty(AttachmentColumn.DataTextField)
                                    ? AttachmentColumn.FileNameTextField : AttachmentColumn.DataTextField;

            newColumn.AllowFiltering = AttachmentColumn.AllowFiltering;

            return newColumn;
        }

        protected override string GetTemplateMarkup(bool isEditTemplate)
        {
            if (!isEditTemplate)
            {
                // The view markup is a download button of the column's ButtonType. A link button
                // puts Text into ToolTip, while other button types use it as the caption. Only
                // image buttons get AlternateText, ImageUrl and a zero border, and the CssClass
                // attribute is left out when ButtonCssClass is empty.
                return string.Format(@"<asp:{0} ID=""gac_{1}"" runat=""server"" {2}=""{3}"" 
                    CommandName=""DownloadAttachment"" CausesValidation=""false"" {4} {5} />"
                    , AttachmentColumn.ButtonType.ToString(), AttachmentColumn.UniqueName
                    , AttachmentColumn.ButtonType == GridButtonColumnType.LinkButton ? "ToolTip" : "Text"
                    , AttachmentColumn.Text
                    , string.IsNullOrEmpty(AttachmentColumn.ButtonCssClass) ? string.Empty : "CssClass=\"" + AttachmentColumn.ButtonCssClass + "\""
                    , AttachmentColumn.ButtonType == GridButtonColumnType.ImageButton ? "AlternateText=\"" + AttachmentColumn.Text + "\" ImageUrl=\"" + AttachmentColumn.ImageUrl + "\" Border=\"0\"" : string.Empty);
            }
            else
            {
                // The edit markup is a one-input upload control limited to the column's
                // extensions, joined by commas, and to its MaxFileSize. Skin attributes are
                // written only when the grid differs from the defaults: embedded skins off, or a
                // runtime skin other than "Default".
                return string.Format(@"<telerik:RadUpload ID=""RUC_{0}"" runat=""server"" 
                    InitialFileInputsCount=""1"" MaxFileInputsCount=""1""
                    AllowedFileExtensions=""{1}"" MaxFileSize=""{2}"" 
                    ControlObjectsVisibility=""None"" ReadOnlyFileInputs=""true"" {3} {4}>
                    </telerik:RadUpload>", AttachmentColumn.UniqueName,
                    string.Join(",", AttachmentColumn.AllowedFileExtensions), AttachmentColumn.MaxFileSize
                    , AttachmentColumn.Owner.OwnerGrid.EnableEmbeddedSkins ? string.Empty : "EnableEmbeddedSkins=\"false\""
                    , AttachmentColumn.Owner.OwnerGrid.RuntimeSkin != "Default" ? "Skin=\"" + AttachmentColumn.Owner.OwnerGrid.RuntimeSkin + "\"" : string.Empty);
            }
        }

        /// <summary>
        /// The cast holds because the constructor accepts only a GridAttachmentColumn, and the base
        /// sets Column only from it.
        /// </summary>
        protected GridAttachmentColumn AttachmentColumn
        {
            get { return (GridAttachmentColumn)Column; }
        }
    }
}
