/*
 * Converts a hyperlink column into a template column whose item template is a single
 * asp:HyperLink. GetTemplateColumn copies DataTextField onto the template column's DataField.
 * GetTemplateMarkup writes the link's Text and NavigateUrl either as DataBinder.Eval expressions
 * over the data fields or as the column's static values, and adds Target when it is set. Edit mode
 * yields no markup.
 */
namespace SelleZo.Rad.Web.Design 
{
    using System;
    using System.Text;
    using SelleZo.Rad.Web.UI;

    public class HyperLinkColumnConverter : GridColumnConverter
    {
        #region Constructors
        public HyperLinkColumnConverter(GridHyperLinkColumn column)
        :base(column)
		{
		}
        #endregion // Constructors

        #region Overrides
        public override GridTemplateColumn GetTemplateColumn()
        {
            GridTemplateColumn column = base.GetTemplateColumn();
            // The template column's DataField is set to the field shown as link text, not to any
            // URL field.
            column.DataField = this.HyperLinkColumn.DataTextField;

            return column;
        }

        protected override string GetTemplateMarkup(bool isEditTemplate)
        {
            // The edit template is an empty string; only the item template gets markup.
            if(isEditTemplate)
                return String.Empty;

            StringBuilder markupBuilder = new StringBuilder();

            markupBuilder.Append("<asp:HyperLink");

            // Runat=Server
            markupBuilder.Append(" runat=\"server\"");

            // Text DataBinding
            if (!String.IsNullOrEmpty(this.HyperLinkColumn.DataTextField))
            {
                markupBuilder.Append(" Text='<%# DataBinder.Eval(Container, \"DataItem.");
                markupBuilder.Append(this.HyperLinkColumn.DataTextField);
                markupBuilder.Append("\"");

                // A format string becomes a second Eval argument. For example, field Name with
                // format "Go to {0}" gives <%# DataBinder.Eval(Container, "DataItem.Name", "Go to
                // {0}") %>.
                if (this.HyperLinkColumn.DataTextFormatString.Length != 0)
                {
                    markupBuilder.Append(", \"");
                    markupBuilder.Append(this.HyperLinkColumn.DataTextFormatString);
                    markupBuilder.Append("\"");
                }

                markupBuilder.Append(") %>'");
            }
            else
            {
                // With no text field, the static Text value is written as a plain quoted
                // attribute.
                markupBuilder.Append(" Text=\"");
                markupBuilder.Append(this.HyperLinkColumn.Text);
                markupBuilder.Append("\"");
            }

            // NavigateUrl DataBinding
            if (this.HyperLinkColumn.DataNavigateUrlFields.Length != 0)
            {
                markupBuilder.Append(" NavigateUrl='<%# DataBinder.Eval(Container, \"DataItem.");
                // Only the first entry of DataNavigateUrlFields is bound, because this Eval call
                // takes a single expression; any further fields do not appear in the markup.
                markupBuilder.Append(this.HyperLinkColumn.DataNavigateUrlFields[0]);
                markupBuilder.Append("\"");
                if (!String.IsNullOrEmpty(this.HyperLinkColumn.DataNavigateUrlFormatString))
                {
                    markupBuilder.Append(", \"");
                    markupBuilder.Append(this.HyperLinkColumn.DataNavigateUrlFormatString);
                    markupBuilder.Append("\"");
                }
                markupBuilder.Append(") %>'");
            }
            else
            {
                // Without URL fields the static NavigateUrl is written, even when it is empty.
                markupBuilder.Append(" NavigateUrl=\"");
                markupBuilder.Append(this.HyperLinkColumn.NavigateUrl);
                markupBuilder.Append("\"");
            }

            // Target
            if(!String.IsNullOrEmpty(this.HyperLinkColumn.Target))
            {
                // Target is left out when it is null or empty, so the link keeps the browser's
                // default target.
                markupBuilder.Append(" Target=\"");
                markupBuilder.Append(this.HyperLinkColumn.Target);
                markupBuilder.Append("\"");
            }

            // End of Tag
            markupBuilder.Append("></asp:HyperLink>");

            return markupBuilder.ToString();
        }
        #endregion // Overrides

        #region Properties
        protected GridHyperLinkColumn HyperLinkColumn
        {
            get { return (GridHyperLinkColumn)this.Column; }
        }
        #endregion // Properties
    }
}
