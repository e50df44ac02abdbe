using System.CodeDom.Compiler;
using System.Linq;

namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class GridViewColumnTemplate : UIGenerator
    {
        public override string TransformText()
        {
            var context = (UIGenerationContext)Session["UIGenerationContext"];
            TemplateUIBuilder template = context.Template;
            string propertyName = Session["PropertyName"].ToString();

            PropertyUIBuilder property = template.Properties.FirstOrDefault(p => p.Name == propertyName);

            if (property != null && property.Enabled && property.GeneratorInfo != null)
            {
                var propertyContext = new UIGenerationContext(property, context);
                IUIGenerator generator = property.GeneratorInfo.CreateGenerator();
                if (generator != null)
                {
                    string output = generator.Generate(propertyContext);
                    if (output != null)
                    {
                        Write(ToStringHelper.ToStringWithCulture(output));
                    }
                }
            }

            return GenerationEnvironment.ToString();
        }

        public GridViewColumnTemplate()
        {
        }
    }
}
