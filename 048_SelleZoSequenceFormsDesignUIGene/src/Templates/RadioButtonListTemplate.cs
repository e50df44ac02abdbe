namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
using System;
using System.Linq;
using System.CodeDom.Compiler;
using SelleZo.Sequence.Data.Modeling;

[GeneratedCode("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
public class RadioButtonListTemplate : UIGenerator
{
    public override string TransformText()
    {
        
UIGenerationContext context = (UIGenerationContext)this.Session["UIGenerationContext"];
PropertyUIBuilder propertyInfo = context.Property;
string controlId = context.DefineControl(propertyInfo.Name);
string dataSouceId = context.DefineControl(propertyInfo.Name + "DataSource");
EntityProperty entityProperty = propertyInfo.EntityProperty;
EntityAssociation relatedQuery = (EntityAssociation)entityProperty.Association;
string dataKeys = string.Join(",", relatedQuery.RelatedKeyMembers.Select(t => t.Name).ToArray());
string dataField = relatedQuery.RelatedDisplayMember == null ? string.Empty : relatedQuery.RelatedDisplayMember.Name;
context.GeneratedControlID = controlId;
this.Write("\r\n<sq8:DataSource runat=\"server\" ID=\"");

#line 18 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\RadioButtonListTemplate.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(dataSouceId));

#line default
#line hidden
this.Write("\" \r\n\tQueryName=\"");

#line 19 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\RadioButtonListTemplate.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(HtmlAttributeEncode(GenerateQueryName(context, relatedQuery.RelatedQuery.Name.LocalName))));

#line default
#line hidden
this.Write("\" >\r\n</sq8:DataSource>\r\n<sq8:RadioButtonList runat=\"server\" ID=\"");

#line 21 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\RadioButtonListTemplate.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(controlId));

#line default
#line hidden
this.Write("\" DataSourceID=\"");

#line 21 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\RadioButtonListTemplate.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(dataSouceId));

#line default
#line hidden
this.Write("\"  ");

#line 21 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\RadioButtonListTemplate.tt"
 if (!propertyInfo.EntityProperty.IsUpdatable) { 
#line default
#line hidden
this.Write("Enabled=\"false\"");

#line 21 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\RadioButtonListTemplate.tt"
}
#line default
#line hidden
this.Write(" DataTextField=\"");

#line 21 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\RadioButtonListTemplate.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(dataField));

#line default
#line hidden
this.Write("\" DataValueField=\"");

#line 21 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\RadioButtonListTemplate.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(dataKeys));

#line default
#line hidden
this.Write("\"></sq8:RadioButtonList>\r\n<sq:BindableControl runat=\"server\" TargetControlID=\"");

#line 22 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\RadioButtonListTemplate.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(controlId));

#line default
#line hidden
this.Write("\" DataField=\"");

#line 22 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\RadioButtonListTemplate.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(HtmlAttributeEncode(propertyInfo.EntityProperty.Name)));

#line default
#line hidden
this.Write("\"></sq:BindableControl>\r\n");

#line 23 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\RadioButtonListTemplate.tt"
if (propertyInfo.EntityProperty.IsUpdatable && !propertyInfo.EntityProperty.Nullable) {
#line default
#line hidden
this.Write("<sq8:RequiredFieldValidator runat=\"server\" Display=\"Dynamic\" ErrorMessage=\"");

#line 24 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\RadioButtonListTemplate.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(propertyInfo.EntityProperty.DisplayName));

#line default
#line hidden
this.Write(" must be selected\" ID=\"rfv");

#line 24 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\RadioButtonListTemplate.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(propertyInfo.EntityProperty.Name));

#line default
#line hidden
this.Write("\" ControlToValidate=\"");

#line 24 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\RadioButtonListTemplate.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(controlId));

#line default
#line hidden
this.Write("\"></sq8:RequiredFieldValidator>\r\n");

#line 25 "C:\Source\8.0\SelleZo.Sequence.Designer.UIGeneration\Generators\Templates\RadioButtonListTemplate.tt"
}

#line default
#line hidden
return this.GenerationEnvironment.ToString();
    }
}
}
