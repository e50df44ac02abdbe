namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using System.CodeDom.Compiler;

    using SelleZo.Sequence.Forms.Design.UIGeneration;
    using SelleZo.Sequence.Forms.Design;
    
    using SelleZo.Sequence.Forms.Design.UIGeneration.Templates;

    using SelleZo.Sequence.Data.Modeling;

    [GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class HiddenFieldTemplate : UIGenerator
    {
        public override string TransformText()
        {
            UIGenerationContext g = (UIGenerationContext)Session["UIGenerationContext"];
            
            var property = g.Property;
            var controlId = g.DefineControl(property.Name);
            g.GeneratedControlID = controlId;
            
            Write("   \r\n<asp:HiddenField runat=\"server\" ID=\"");
            Write(ToStringHelper.ToStringWithCulture(controlId));
            Write("\"  />\r\n<sq:BindableControl runat=\"server\" TargetControlID=\"");
            Write(ToStringHelper.ToStringWithCulture(controlId));
            Write("\" DataField=\"");
            Write(ToStringHelper.ToStringWithCulture(HtmlAttributeEncode(property.EntityProperty.Name)));
            Write("\"></sq:BindableControl>\r\n");
            
            return this.GenerationEnvironment.ToString();
        }
    }
}
