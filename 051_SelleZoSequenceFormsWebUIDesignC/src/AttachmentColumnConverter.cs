namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls
{
    using SelleZo.Rad.Web.UI;
    using SelleZo.Sequence.Web.UI;
    using Sequence.Forms.Web.UI.Controls;
    // The forms grid's attachment column, as 039's callers name it (the Rad grid has one too).
    using GridAttachmentColumn = SelleZo.Sequence.Forms.Web.UI.Controls.GridAttachmentColumn;
    using System;
    using System.ComponentModel.Design;
    using System.Linq;
    using System.Text;
    using System.Web.UI;

    /// <summary>
    /// Provides a specialized <see cref="GridColumnConverter" /> for a <see cref="AttachmentColumn" />.
    /// </summary>
    public class AttachmentColumnConverter : GridColumnConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AttachmentColumnConverter" /> class.
        /// </summary>
        /// <param name="column">The column to convert.</param>
        /// <param name="host">An <see cref="IDesignerHost" /> that provides access to the environment in which the <see cref="GridColumn" /> resides.</param>
        public AttachmentColumnConverter(GridAttachmentColumn column, IDesignerHost host)
            : base(column, host)
        {
        }

        /// <summary>
        /// Performs the conversion.
        /// </summary>
        /// <returns>The converted <see cref="GridTemplateColumn" />.</returns>
        public override Sequence.Forms.Web.UI.Controls.GridTemplateColumn GetTemplateColumn()
        {
            var templateColumn = base.GetTemplateColumn();

            // The item template binds the download button's ID, so the column's data field prefers
            // the display text field and falls back to the file name field only when DataTextField
            // is null or empty.
            templateColumn.DataField = String.IsNullOrEmpty(this.AttachmentColumn.DataTextField) ? this.AttachmentColumn.FileNameTextField : this.AttachmentColumn.DataTextField;

            templateColumn.AllowFiltering = this.AttachmentColumn.AllowFiltering;

            return templateColumn;
        }

        #region GridColumnConverter Members

        /// <summary>
        /// Converts a TemplateColumn in the designer code chosen by the user into an ASP.NET server control using server-side syntax.
        /// </summary>
        /// <param name="isEditTemplate">Determines whether to return the edit template markup or item template markup.</param>
        /// <returns>
        /// A concatenation of all the bound Web server control declarations in the GridBoundColumn, in server-side syntax.
        /// </returns>
        protected override string GetTemplateMarkup(bool isEditTemplate)
        {
            StringBuilder builder = new StringBuilder();
            StringBuilder additionalMarkup = new StringBuilder();
            string classificationDataField = this.AttachmentColumn.AttachmentDataField;
            string controlId = null;

            // The item template gets a download button and the edit template gets an upload
            // control; both set controlId so the optional BindableControl below can target either
            // one.
            if (isEditTemplate == false)
            {
                controlId = String.Format("gac_{0}", AttachmentColumn.UniqueName);

                // ButtonType is written as the tag name, so its enum name must match an asp
                // control, for example LinkButton gives asp:LinkButton.
                builder.AppendFormat("<asp:{0} ID=\"{1}\" runat=\"server\"", AttachmentColumn.ButtonType, controlId);

                // A link button shows its text as a tooltip, while other button types show it as
                // the visible Text.
                if (AttachmentColumn.ButtonType == GridButtonColumnType.LinkButton)
                {
                    builder.AppendFormat(" ToolTip=\"{0}\"", AttachmentColumn.Text);
                }
                else
                {
                    builder.AppendFormat(" Text=\"{0}\"", AttachmentColumn.Text);
                }

                // CausesValidation is false so that a download click never triggers page
                // validation.
                builder.Append(" CommandName=\"DownloadAttachment\" CausesValidation=\"false\"");

                if (!String.IsNullOrEmpty(AttachmentColumn.ButtonCssClass))
                {
                    builder.AppendFormat(" CssClass=\"{0}\"", AttachmentColumn.ButtonCssClass);
                }

                // Only an image button gets the alternate text, image URL and zero border.
                if (AttachmentColumn.ButtonType == GridButtonColumnType.ImageButton)
                {
                    builder.AppendFormat(" AlternateText=\"{0}\" ImageUrl=\"{1}\" Border=\"0\"", AttachmentColumn.Text, AttachmentColumn.ImageUrl);
                }
                builder.Append(" />");
            }
            else
            {
                controlId = String.Format("RUC_{0}", AttachmentColumn.UniqueName);

                builder.AppendFormat("<sq:FileUpload ID=\"{0}\" runat=\"server\"", controlId);

                // A null or empty extension list writes no attribute; otherwise the extensions are
                // joined with commas, for example "pdf,docx".
                if (AttachmentColumn.AllowedFileExtensions != null && AttachmentColumn.AllowedFileExtensions.Length != 0)
                {
                    builder.AppendFormat(" AllowedFileExtensions=\"{0}\"", String.Join(",", AttachmentColumn.AllowedFileExtensions));
                }
                // Zero means no limit is written, so the control keeps its own default.
                if (AttachmentColumn.MaxFileSize != 0)
                {
                    builder.AppendFormat(" MaxFileSize=\"{0}\"", AttachmentColumn.MaxFileSize);
                }

                builder.Append(" ControlObjectsVisibility=\"None\"");
                builder.AppendFormat(" ReadOnlyFileInputs=\"true\"");

                // The upload control follows the owning grid's skin settings; "Default" is left
                // out because it adds nothing to the markup.
                if (!AttachmentColumn.Owner.OwnerGrid.EnableEmbeddedSkins)
                {
                    builder.Append(" EnableEmbeddedSkins=\"false\"");
                }

                if (AttachmentColumn.Owner.OwnerGrid.RuntimeSkin != "Default")
                {
                    builder.AppendFormat(" Skin=\"{0}\"", AttachmentColumn.Owner.OwnerGrid.RuntimeSkin);
                }

                builder.Append(" ></sq:FileUpload>");
            }

            // The BindableControl is written only when a classification field is set and the grid
            // supports bound controls; it targets whichever control ID the branch above produced.
            if (!String.IsNullOrEmpty(classificationDataField) && BoundControl.IsApplicable(AttachmentColumn.Owner.OwnerGrid))
            {
                additionalMarkup.Append("\n<sq:BindableControl runat=\"server\" ");
                additionalMarkup.AppendFormat("TargetControlID=\"{0}\" DataField=\"{1}\" />", controlId, classificationDataField);
            }

            // The built markup is used as a format string here, so any brace in an ID or data
            // field would make AppendFormat throw.
            builder.AppendFormat(additionalMarkup.ToString());
            return builder.ToString();
        }

        #endregion

        /// <summary>
        /// Gets the attachment column.
        /// </summary>
        /// <value>The attachment column.</value>
        protected GridAttachmentColumn AttachmentColumn
        {
            get { return (GridAttachmentColumn)this.Column; }
        }
    }
}
