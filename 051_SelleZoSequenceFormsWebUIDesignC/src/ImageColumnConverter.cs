namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls
{
    using SelleZo.Rad.Web.UI;
    using SelleZo.Sequence.Web.UI;
    using System;
    using System.ComponentModel.Design;
    using System.Text;
    using System.Web.UI.WebControls;

    /// <summary>
    /// Provides a specialized <see cref="GridColumnConverter" /> for a <see cref="GridImageColumn" />.
    /// </summary>
    public class ImageColumnConverter : GridColumnConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImageColumnConverter" /> class.
        /// </summary>
        /// <param name="column">The column to convert.</param>
        /// <param name="host">An <see cref="IDesignerHost" /> that provides access to the environment in which the <see cref="GridColumn" /> resides.</param>
        public ImageColumnConverter(GridImageColumn column, IDesignerHost host)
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

            templateColumn.AllowFiltering = this.ImageColumn.AllowFiltering;

            return templateColumn;
        }

        #region GridColumnConverter Members

        /// <summary>
        /// Converts a TemplateColumn in the designer code chosen by the user into an ASP.NET server control using server-side syntax.
        /// </summary>
        /// <param name="isEditTemplate">Determines whether to return the edit template markup or item template markup.</param>
        /// <returns>
        /// A concatenation of all the bound Web server control declarations in
        /// the GridBoundColumn, in server-side syntax.
        /// </returns>
        protected override string GetTemplateMarkup(bool isEditTemplate)
        {
            // Image columns are read-only, so the edit template is empty and becomes null.
            if (isEditTemplate)
            {
                return String.Empty;
            }

            StringBuilder builder = new StringBuilder();

            StringBuilder additionalMarkup = new StringBuilder();
            var isBoundControl = BoundControl.IsApplicable(this.Column.Owner.OwnerGrid);
            // The ID is the column's UniqueName, not the data field, so it stays unique per
            // column.
            var controlId = this.Column.UniqueName;

            builder.Append("<asp:Image runat=\"server\"");
            builder.AppendFormat(" ID=\"{0}\"", controlId);
            // add the bound fields markup
            if (!String.IsNullOrEmpty(this.ImageColumn.DataAlternateTextField) && !isBoundControl)
            {
                builder.AppendFormat(" AlternateText='<%# DataBinder.Eval(Container, \"DataItem.{0}\"", this.ImageColumn.DataAlternateTextField);

                // Length is read with no null check, so a null DataAlternateTextFormatString would
                // throw here.
                if (this.ImageColumn.DataAlternateTextFormatString.Length > 0)
                {
                    builder.AppendFormat(", \"{0}\"", this.ImageColumn.DataAlternateTextFormatString);
                }

                builder.Append(") %>'");
            }
            else if (!String.IsNullOrEmpty(this.ImageColumn.AlternateText))
            {                
                builder.AppendFormat(" AlternateText=\"{0}\"", this.ImageColumn.AlternateText);
            }

            if (this.ImageColumn.DataImageUrlFields != null && this.ImageColumn.DataImageUrlFields.Length > 0)
            {
                // Only the first of the URL fields is bound; any further fields are ignored.
                if (isBoundControl)
                {
                    additionalMarkup.Append("\n<sq:BindableControl runat=\"server\" ");
                    additionalMarkup.AppendFormat("TargetControlID=\"{0}\" DataField=\"{1}\"", controlId, this.ImageColumn.DataImageUrlFields[0]);

                    if (!String.IsNullOrEmpty(this.ImageColumn.DataImageUrlFormatString))
                    {
                        additionalMarkup.AppendFormat(" FormatString=\"{0}\"", this.ImageColumn.DataImageUrlFormatString);
                    }
                    additionalMarkup.Append(" />");
                }
                else
                {
                    // The URL is bound through DataBinder.Eval on the container's DataItem, with
                    // the optional format as its second argument.
                    builder.AppendFormat(" ImageUrl='<%# DataBinder.Eval(Container, \"DataItem.{0}\"", this.ImageColumn.DataImageUrlFields[0]);

                    if (!String.IsNullOrEmpty(this.ImageColumn.DataImageUrlFormatString))
                    {
                        builder.AppendFormat(", \"{0}\"", this.ImageColumn.DataImageUrlFormatString);
                    }

                    builder.Append(") %>'");
                }
            }
            else if (!String.IsNullOrEmpty(this.ImageColumn.ImageUrl))
            {
                builder.AppendFormat(" ImageUrl=\"{0}\"", this.ImageColumn.ImageUrl);
            }

            // NotSet and Empty values are left out so the image keeps its default align and size.
            if (this.ImageColumn.ImageAlign != ImageAlign.NotSet)
            {
                builder.AppendFormat(" ImageAlign=\"{0}\"", Enum.GetName(typeof(ImageAlign), this.ImageColumn.ImageAlign));
            }

            if (this.ImageColumn.ImageWidth != Unit.Empty)
            {
                // Unit.ToString gives values such as "100px" or "50%".
                builder.AppendFormat(" Width=\"{0}\"", this.ImageColumn.ImageWidth.ToString());
            }

            if (this.ImageColumn.ImageHeight != Unit.Empty)
            {
                builder.AppendFormat(" Height=\"{0}\"", this.ImageColumn.ImageHeight.ToString());
            }

            builder.Append("></asp:Image>");
            builder.Append(additionalMarkup.ToString());

            return builder.ToString();
        }

        #endregion

        /// <summary>
        /// Gets the image column.
        /// </summary>
        /// <value>The image column.</value>
        protected GridImageColumn ImageColumn
        {
            get { return (GridImageColumn)this.Column; }
        }
    }
}
