namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using System.CodeDom.Compiler;

    using SelleZo.Sequence.Forms.Design.UIGeneration;
    using SelleZo.Sequence.Forms.Design;
    
    using SelleZo.Sequence.Forms.Design.UIGeneration.Templates;
    using SelleZo.Sequence.Forms.Design;

    [GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class MobileFormContentTemplate : UIGenerator
    {
        public override string TransformText()
        {

            UIGenerationContext g = (UIGenerationContext)Session["UIGenerationContext"];

            foreach( var property in g.Template.Properties )
            {
                if (property.Enabled && property.GeneratorInfo != null)
                {
                    UIGenerationContext context = new UIGenerationContext( property, g );
                    IUIGenerator source = property.GeneratorInfo.CreateGenerator();

                    if( source != null )
                    {
                        string gc = source.Generate(context);
                        
                        if( gc != null )
                        {
                            if (!(property.GeneratorInfo is HiddenFieldTemplateInfo))
                            {
                                Write("<tr>\r\n");
                                PushIndent(space);
                                
                                Write("<td>\r\n");
                                PushIndent(space);
                                
                                Write("<sq8:Label runat=\"server\" Text=\"");
                                Write(ToStringHelper.ToStringWithCulture(HtmlEncode(property.EntityProperty.DisplayName)));
                                Write("\" />\r\n");
                                
                                PopIndent();
                                Write("</td>\r\n");
                                
                                PopIndent();
                                Write("</tr>\r\n");
                            }

                            Write("<tr>\r\n");
                            PushIndent(space);
                            
                            Write("<td>\r\n");
                            PushIndent(space);
                            Write(ToStringHelper.ToStringWithCulture(gc));
                            Write("\r\n");
                            
                            PopIndent();
                            Write("</td>\r\n");
                            
                            PopIndent();
                            Write("</tr>\r\n");
                        }
                    }
                }
            }

            return this.GenerationEnvironment.ToString();
        }
    }
}
