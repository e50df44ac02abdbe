namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using System.CodeDom.Compiler;

    using SelleZo.Sequence.Forms.Design.UIGeneration;
    using SelleZo.Sequence.Forms.Design;
    
    using SelleZo.Sequence.Forms.Design.UIGeneration.Templates;

    using SelleZo.Sequence.Data.Modeling;

    [GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class HyperLinkTemplate : UIGenerator
    {
        public override string TransformText()
        {
            UIGenerationContext g = (UIGenerationContext)Session["UIGenerationContext"];
            
            var property = g.Property;
            var controlId = g.DefineControl(property.Name);
            
            Write("<sq8:HyperLink runat=\"server\" ID=\"");
            Write(ToStringHelper.ToStringWithCulture(controlId));
            Write("\"></sq8:HyperLink>\r\n<sq:BindableControl runat=\"server\" TargetControlID=\"");
            Write(ToStringHelper.ToStringWithCulture(controlId));
            Write("\" DataField=\"");
            Write(ToStringHelper.ToStringWithCulture(HtmlAttributeEncode(property.EntityProperty.Name)));
            Write("\"></sq:BindableControl>");
            
            return this.GenerationEnvironment.ToString();
        }
    }
}
