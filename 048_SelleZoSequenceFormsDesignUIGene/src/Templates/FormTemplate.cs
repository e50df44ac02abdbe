/*
 * Builds the markup for a data-bound form from the query in the session's UIGenerationContext. It
 * defines the form and data source IDs, writes the Form tag, and fills its ContentTemplate by
 * running the child content generator. It then writes the DataSource and a BoundControl that point
 * back at those IDs. Subclasses only switch IsReadOnly and IsResponsive.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    /// <summary>
    /// Writes a Form over a DataSource of the query, with the rows of its ContentTemplate and, unless
    /// the form is read-only, a submit button; the responsive form renders as a place holder of div rows
    /// instead of a table.
    /// </summary>
    public class FormTemplate : UIGenerator
    {
        protected virtual bool IsReadOnly
        {
            get { return false; }
        }

        protected virtual bool IsResponsive
        {
            get { return false; }
        }

        public override string TransformText()
        {
            UIGenerationContext g = (UIGenerationContext)Session["UIGenerationContext"];
            var query = g.Query;

            // Both IDs come from DefineControl on the query name, so a query "Orders" asks for
            // "OrdersForm" and "OrdersDataSource". The same values are reused below, which keeps
            // DataSourceID and TargetControlID matched.
            var controlId = g.DefineControl(query.Name + "Form");
            var dataSourceId = g.DefineControl(query.Name + "DataSource");
            var template = query.GetTemplate("ContentTemplate");
            // When the ContentTemplate is missing or disabled, the Form and DataSource are still
            // written, only without a ContentTemplate element.
            bool isEnabled = template != null && template.Enabled;
            string row = IsResponsive ? "div" : "tr";

            Write("\r\n<sq8:Form runat=\"server\" ID=\"");
            Write(ToStringHelper.ToStringWithCulture(controlId));
            Write("\" DataKeyNames=\"");
            Write(ToStringHelper.ToStringWithCulture(GetKeyFields(query)));
            Write("\" DataSourceID=\"");
            Write(ToStringHelper.ToStringWithCulture(dataSourceId));
            Write(IsResponsive ? "\" RenderMode=\"PlaceHolder\">\r\n" : "\">\r\n");

            if (isEnabled)
            {
                var source = template.GeneratorInfo.CreateGenerator();
                // The content runs in a new context with its own UIGenerationNamingContainer and
                // the ContentTemplate's info, with g as its parent.
                var context = new UIGenerationContext(new UIGenerationNamingContainer(), template, g);

                // Each PushIndent is matched by a PopIndent below. The two levels indent the table
                // inside ContentTemplate.
                PushIndent(space);
                Write("<ContentTemplate>\r\n");
                PushIndent(space);
                Write(IsResponsive ? "<div class=\"sqf-section\">\r\n" : "<table class=\"sqf-section-table\" cellpadding=\"0\" cellspacing=\"0\">\r\n");
                Write(ToStringHelper.ToStringWithCulture(source.Generate(context)));
                Write("\r\n");
                if (!IsReadOnly)
                {
                    Write("<" + row + " class=\"sqf-buttons\">");
                    // In the table layout the button sits in one cell that spans both the label
                    // column and the control column written by the content rows.
                    Write(IsResponsive ? "" : "<td colspan=\"2\">");
                    Write("<sq8:Button runat=\"server\" Text=\"Submit\" CommandName=\"Save\" CommandArgument=\"1\"></sq8:Button>");
                    Write(IsResponsive ? "" : "</td>");
                    Write("</" + row + ">\r\n");
                }
                Write(IsResponsive ? "</div>\r\n" : "</table>\r\n");
                PopIndent();
                Write("</ContentTemplate>\r\n");
                PopIndent();
            }

            Write("</sq8:Form>\r\n\r\n<sq8:DataSource runat=\"server\" ID=\"");
            Write(ToStringHelper.ToStringWithCulture(dataSourceId));
            Write("\" QueryName=\"");
            Write(ToStringHelper.ToStringWithCulture(HtmlAttributeEncode(query.Name)));
            // Read-only output leaves the three Enable flags off the DataSource.
            Write(IsReadOnly ? "\" >\r\n" : "\" EnableInsert=\"True\" EnableUpdate=\"True\" EnableDelete=\"True\" >\r\n");
            Write("</sq8:DataSource>\r\n<sq:BoundControl runat=\"server\" TargetControlID=\"");
            Write(ToStringHelper.ToStringWithCulture(controlId));
            Write("\"></sq:BoundControl>");

            return this.GenerationEnvironment.ToString();
        }
    }
}
