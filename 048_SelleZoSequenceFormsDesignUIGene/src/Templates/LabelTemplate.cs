using System.CodeDom.Compiler;

using SelleZo.Sequence.Forms.Design.UIGeneration;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.UIGeneration.Templates;

using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    [GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class LabelTemplate : UIGenerator
    {
        public override string TransformText()
        {
            UIGenerationContext g = (UIGenerationContext)Session["UIGenerationContext"];
            
            var property = g.Property;
            var controlId = g.DefineControl(property.Name);
            
            Write("<sq8:Label runat=\"server\" ID=\"");
            Write(ToStringHelper.ToStringWithCulture(controlId));
            Write("\" CssClass=\"sqf-text-readonly\"></sq8:Label>\r\n<sq:BindableControl runat=\"server\" TargetControlID=\"");
            Write(ToStringHelper.ToStringWithCulture(controlId));
            Write("\" DataField=\"");
            Write(ToStringHelper.ToStringWithCulture(HtmlAttributeEncode(property.EntityProperty.Name)));
            Write("\"></sq:BindableControl>");
            
            return this.GenerationEnvironment.ToString();
        }
    }
}
