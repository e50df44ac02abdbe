namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using System.CodeDom.Compiler;

    using SelleZo.Sequence.Forms.Design.UIGeneration;
    using SelleZo.Sequence.Forms.Design;
    
    using SelleZo.Sequence.Forms.Design.UIGeneration.Templates;
    using System.Web.UI;
    using SelleZo.Sequence.Data.Modeling;
    using SelleZo.Sequence.Forms.Web.UI.Controls;

    [GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class LinkButtonTemplate : UIGenerator
    {
        public override string TransformText()
        {
            UIGenerationContext g = (UIGenerationContext)Session["UIGenerationContext"];
            
            var property = g.Property;
            var controlId = g.DefineControl(property.Name);

            if (property.EntityProperty.TypeKind == EntityTypeKind.Attachment)
            {
                Write("<asp:LinkButton runat=\"server\" ID=\"");
                Write(ToStringHelper.ToStringWithCulture(controlId));
                Write("\" CommandName=\"DownloadAttachment\" CausesValidation=\"false\"></asp:LinkButton>\r\n");
            }
            else
            {
                Write("<asp:LinkButton runat=\"server\" ID=\"");
                Write(ToStringHelper.ToStringWithCulture(controlId));
                Write("\"></asp:LinkButton>\r\n");
            }

            Write("<sq:BindableControl runat=\"server\" TargetControlID=\"");
            Write(ToStringHelper.ToStringWithCulture(controlId));
            Write("\" DataField=\"");
            Write(ToStringHelper.ToStringWithCulture(HtmlAttributeEncode(property.EntityProperty.Name)));
            Write("\"></sq:BindableControl>");
            
            return this.GenerationEnvironment.ToString();
        }
    }
}
