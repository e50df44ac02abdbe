namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
using System;
using System.CodeDom.Compiler;

[GeneratedCode("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
public class NumericTextBoxTemplate : UIGenerator
{
    public override string TransformText()
    {
        
UIGenerationContext context = (UIGenerationContext)this.Session["UIGenerationContext"];
PropertyUIBuilder propertyInfo = context.Property;
string controlId = context.DefineControl(propertyInfo.Name);
context.GeneratedControlID = controlId;

#line default
#line hidden
this.Write("<sq8:NumericTextBox runat=\"server\" ID=\"");

#line 12 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\NumericTextBoxTemplate.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(controlId));

#line default
#line hidden
this.Write("\" ");

#line 12 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\NumericTextBoxTemplate.tt"

	if (propertyInfo.EntityProperty.TypeKind == SelleZo.Sequence.Data.Modeling.EntityTypeKind.Currency)
	{
		
#line default
#line hidden
this.Write("Type=\"Currency\"");

#line 14 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\NumericTextBoxTemplate.tt"
}

#line default
#line hidden
this.Write(" \r\n\tDataType=\"");

#line 15 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\NumericTextBoxTemplate.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(SelleZo.Sequence.Data.Modeling.EntityTypeKindConverter.GetType(propertyInfo.EntityProperty.TypeKind).FullName));

#line default
#line hidden
this.Write("\"></sq8:NumericTextBox>\r\n");

#line 17 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\NumericTextBoxTemplate.tt"
 if (propertyInfo.EntityProperty.IsUpdatable && !propertyInfo.EntityProperty.Nullable) { 
#line default
#line hidden
this.Write("<sq8:RequiredFieldValidator runat=\"server\" Display=\"Dynamic\" ErrorMessage=\"");

#line 17 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\NumericTextBoxTemplate.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(propertyInfo.EntityProperty.DisplayName));

#line default
#line hidden
this.Write(" must be filled\" ID=\"rfv");

#line 17 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\NumericTextBoxTemplate.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(propertyInfo.EntityProperty.Name));

#line default
#line hidden
this.Write("\" ControlToValidate=\"");

#line 17 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\NumericTextBoxTemplate.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(controlId));

#line default
#line hidden
this.Write("\"></sq8:RequiredFieldValidator>\r\n");

#line 17 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\NumericTextBoxTemplate.tt"
 } 
#line default
#line hidden
this.Write("<sq:BindableControl runat=\"server\" TargetControlID=\"");

#line 18 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\NumericTextBoxTemplate.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(controlId));

#line default
#line hidden
this.Write("\" DataField=\"");

#line 18 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\NumericTextBoxTemplate.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(HtmlAttributeEncode(propertyInfo.EntityProperty.Name)));

#line default
#line hidden
this.Write("\"></sq:BindableControl>");

#line 18 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\NumericTextBoxTemplate.tt"
return this.GenerationEnvironment.ToString();
    }
}
}
