namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using System.CodeDom.Compiler;

    using SelleZo.Sequence.Forms.Design.UIGeneration;
    using SelleZo.Sequence.Forms.Design;

    [GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class MobileFormTemplate : UIGenerator
    {
        public override string TransformText()
        {
            UIGenerationContext g = (UIGenerationContext)Session["UIGenerationContext"];
            var query = g.Query;
            
            var controlId = g.DefineControl(query.Name + "Form");
            var dataSourceId = g.DefineControl(query.Name + "DataSource");
            var template = (TemplateUIBuilder)query.GetTemplate("ContentTemplate");
            bool isEnabled = template != null && template.Enabled;
            
            Write("\r\n<sq8:Form runat=\"server\" ID=\"");
            Write(ToStringHelper.ToStringWithCulture(controlId));
            Write("\" Height=\"600px\"  DataKeyNames=\"");
            Write(ToStringHelper.ToStringWithCulture(GetKeyFields(query)));
            Write("\" \r\n\tDataSourceID=\"");
            Write(ToStringHelper.ToStringWithCulture(dataSourceId));
            Write("\" CellPadding=\"0\" CellSpacing=\"0\">\r\n");
            
            if (isEnabled)
            {
                var source = template.GeneratorInfo.CreateGenerator();
                var context = new UIGenerationContext(new UIGenerationNamingContainer(), template, g);
                
                PushIndent(space);

                Write("<ContentTemplate>\r\n");
                PushIndent(space);

                Write("<table class=\"sqf-section-table\" cellpadding=\"0\" cellspacing=\"0\">\r\n");
                PushIndent(space);

                Write("<tr>\r\n");
                PushIndent(space);

                Write("<td class=\"sqf-section-header\">\r\n    <h2><sq8:Text runat=\"server\">");
                Write(ToStringHelper.ToStringWithCulture(query.EntityQuery.Name.LocalName));
                Write("</sq8:Text></h2>\r\n</td>\r\n");
                
                PopIndent();
                Write("</tr>\r\n");

                Write(ToStringHelper.ToStringWithCulture(source.Generate(context)));
                Write("\r\n");

                Write("<tr>\r\n");
                PushIndent(space);

                Write("<td style=\"text-align:center;\">\r\n");
                PushIndent(space);

                Write("\t\t<sq8:Button runat=\"server\" Text=\"Submit\" CommandName=\"Save\" CommandArgument=\"1\"></sq8:Button>\r\n");
                
                PopIndent();
                Write("</td>\r\n");

                PopIndent();
                Write("</tr>\r\n");

                PopIndent();
                Write("</table>\r\n");
                
                PopIndent();
                Write("</ContentTemplate>\r\n");
            }

            PopIndent();
            Write("</sq8:Form>\r\n\r\n<sq8:DataSource runat=\"server\" ID=\"");
            Write(ToStringHelper.ToStringWithCulture(dataSourceId));
            Write("\" QueryName=\"");
            Write(ToStringHelper.ToStringWithCulture(HtmlAttributeEncode(query.Name)));
            Write("\" EnableInsert=\"True\" EnableUpdate=\"True\" EnableDelete=\"True\" >\r\n</sq8:DataSource>\r\n<sq:BoundControl runat=\"server\" TargetControlID=\"");
            Write(ToStringHelper.ToStringWithCulture(controlId));
            Write("\"></sq:BoundControl>");

            return this.GenerationEnvironment.ToString();
        }
    }
}
