/*
 * Turns the properties of the template in the session's UIGenerationContext into form rows. For
 * each enabled property that has generator info, it runs that generator in a child context and
 * puts the markup beside a label cell. IsResponsive decides whether the rows are divs or table
 * markup.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    /// <summary>
    /// Writes a row for each enabled property that has a generator: its display name beside its
    /// control (a hidden field gets no label); the responsive rows are divs instead of table rows.
    /// </summary>
    public class FormContentTemplate : UIGenerator
    {
        protected virtual bool IsResponsive
        {
            get { return false; }
        }

        public override string TransformText()
        {
            // The caller must store a UIGenerationContext in Session under this key before
            // TransformText runs.
            UIGenerationContext g = (UIGenerationContext)Session["UIGenerationContext"];
            string row = IsResponsive ? "div" : "tr";
            string rowClass = IsResponsive ? " class=\"sqf-row\"" : string.Empty;
            string cell = IsResponsive ? "div" : "td";

            foreach (var property in g.Template.Properties)
            {
                if (property.Enabled && property.GeneratorInfo != null)
                {
                    UIGenerationContext context = new UIGenerationContext(property, g);
                    IUIGenerator source = property.GeneratorInfo.CreateGenerator();
                    // A missing generator or null markup skips the property entirely, so no empty
                    // row is written.
                    string gc = source == null ? null : source.Generate(context);
                    if (gc == null)
                    {
                        continue;
                    }

                    Write("<" + row + rowClass + ">\r\n");
                    PushIndent(space);
                    Write("<" + cell + " class=\"sqf-label\">");
                    // Hidden fields still get the label cell, left empty, so every row keeps its
                    // two-cell shape.
                    if (!(property.GeneratorInfo is HiddenFieldTemplateInfo))
                    {
                        Write("<sq8:Label runat=\"server\" Text=\"");
                        // The display name is attribute-encoded because it is written inside
                        // Text="...".
                        Write(ToStringHelper.ToStringWithCulture(HtmlAttributeEncode(property.EntityProperty.DisplayName)));
                        Write("\" />");
                    }
                    Write("</" + cell + ">\r\n<" + cell + ">\r\n");
                    // The generated control markup is written as-is, without encoding.
                    Write(ToStringHelper.ToStringWithCulture(gc));
                    Write("\r\n</" + cell + ">\r\n");
                    PopIndent();
                    Write("</" + row + ">\r\n");
                }
            }

            return this.GenerationEnvironment.ToString();
        }
    }
}
