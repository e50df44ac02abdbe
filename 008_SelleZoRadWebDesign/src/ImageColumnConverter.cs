/*
 * Converts an image column into a template column whose item template is one asp:Image.
 * GetTemplateColumn carries AllowFiltering across. GetTemplateMarkup sets the ID from UniqueName,
 * then writes AlternateText and ImageUrl from data fields when those are set, or else from the
 * static values when they are non-empty. ImageAlign, Width and Height are added only when they
 * differ from their unset values. Edit mode yields no markup.
 */
namespace SelleZo.Rad.Web.Design 
{
    using System;
    using System.Text;
    using System.Web.UI.WebControls;
    using SelleZo.Rad.Web.UI;

    public class ImageColumnConverter : GridColumnConverter
    {
        #region Constructors
        public ImageColumnConverter(GridImageColumn column)
        :base(column)
		{
		}
        #endregion // Constructors

        #region Overrides
        public override GridTemplateColumn GetTemplateColumn()
        {
            GridTemplateColumn column = base.GetTemplateColumn();
            // Copying the filtering flag makes the converted column allow filtering exactly when
            // the image column did.
            column.AllowFiltering = this.ImageColumn.AllowFiltering;
            return column;
        }

        protected override string GetTemplateMarkup(bool isEditTemplate)
        {
            // The edit template is an empty string; only the item template gets markup.
            if(isEditTemplate)
                return String.Empty;

            StringBuilder markupBuilder = new StringBuilder();

            // The ID comes from UniqueName, so each converted image column gets its own control ID
            // within a row.
            markupBuilder.Append("<asp:Image");

            // Runat=Server
            markupBuilder.Append(" runat=\"server\"");

            // ID
            markupBuilder.AppendFormat(" ID=\"{0}\"", this.ImageColumn.UniqueName);

            // AlternateText DataBinding
            if (this.ImageColumn.DataAlternateTextField.Length != 0)
            {
                // A data field takes precedence over static AlternateText. For example, field
                // Title with format "Photo: {0}" gives AlternateText='<%#
                // DataBinder.Eval(Container, "DataItem.Title", "Photo: {0}") %>'.
                markupBuilder.Append(" AlternateText='<%# DataBinder.Eval(Container, \"DataItem.");
                markupBuilder.Append(this.ImageColumn.DataAlternateTextField);
                markupBuilder.Append("\"");

                if (this.ImageColumn.DataAlternateTextFormatString.Length != 0)
                {
                    markupBuilder.Append(", \"");
                    markupBuilder.Append(this.ImageColumn.DataAlternateTextFormatString);
                    markupBuilder.Append("\"");
                }

                markupBuilder.Append(") %>'");
            }
            else if (!String.IsNullOrEmpty(this.ImageColumn.AlternateText))
            {
                // Static alternate text is written only when it is non-empty. With neither a field
                // nor a static value, the attribute is left out.
                markupBuilder.Append(" AlternateText=\"");
                markupBuilder.Append(this.ImageColumn.AlternateText);
                markupBuilder.Append("\"");
            }

            // ImageUrl DataBinding
            if (this.ImageColumn.DataImageUrlFields.Length != 0)
            {
                markupBuilder.Append(" ImageUrl='<%# DataBinder.Eval(Container, \"DataItem.");
                // Only the first entry of DataImageUrlFields is bound; the remaining fields do not
                // appear in the markup.
                markupBuilder.Append(this.ImageColumn.DataImageUrlFields[0]);
                markupBuilder.Append("\"");
                if (!String.IsNullOrEmpty(this.ImageColumn.DataImageUrlFormatString))
                {
                    markupBuilder.Append(", \"");
                    markupBuilder.Append(this.ImageColumn.DataImageUrlFormatString);
                    markupBuilder.Append("\"");
                }
                markupBuilder.Append(") %>'");
            }
            else if (!String.IsNullOrEmpty(this.ImageColumn.ImageUrl))
            {
                // The static URL is used only when no URL field is set and the URL is non-empty;
                // otherwise ImageUrl is left out.
                markupBuilder.Append(" ImageUrl=\"");
                markupBuilder.Append(this.ImageColumn.ImageUrl);
                markupBuilder.Append("\"");
            }

            // ImageAlign
            if(this.ImageColumn.ImageAlign != ImageAlign.NotSet)
            {
                markupBuilder.Append(" ImageAlign=\"");
                // Enum.GetName writes the member name, e.g. ImageAlign.Middle becomes "Middle",
                // which the Image tag parses back to the same value.
                markupBuilder.Append(Enum.GetName(typeof(ImageAlign), this.ImageColumn.ImageAlign));
                markupBuilder.Append("\"");
            }

            // Width
            if(this.ImageColumn.ImageWidth != Unit.Empty)
            {
                markupBuilder.Append(" Width=\"");
                // The Unit is appended through its string form, so 120 pixels gives Width="120px".
                // Height below follows the same rule.
                markupBuilder.Append(this.ImageColumn.ImageWidth);
                markupBuilder.Append("\"");
            }

            // Height
            if (this.ImageColumn.ImageHeight != Unit.Empty)
            {
                markupBuilder.Append(" Height=\"");
                markupBuilder.Append(this.ImageColumn.ImageHeight);
                markupBuilder.Append("\"");
            }


            // End of Tag
            markupBuilder.Append("></asp:Image>");

            return markupBuilder.ToString();
        }
        #endregion // Overrides

        #region Properties
        protected GridImageColumn ImageColumn
        {
            get { return (GridImageColumn)this.Column; }
        }
        #endregion // Properties
    }
}
