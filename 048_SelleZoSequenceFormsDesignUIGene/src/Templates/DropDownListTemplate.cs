/*
 * Reads the generation context from the session, defines the control's id and records it as the
 * generated control. It writes a DataSource ahead of the ComboBox only for associations, then the
 * ComboBox itself, then the binding. Everything is written to the generation environment, whose
 * accumulated text is returned.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using System.Linq;
    using SelleZo.Sequence.Data.Modeling;

    /// <summary>
    /// Writes a ComboBox bound to the property: over a DataSource of the related query for an
    /// association, otherwise with the True and False items of a yes/no value.
    /// </summary>
    public class DropDownListTemplate : UIGenerator
    {
        public override string TransformText()
        {
            // The session must hold a UIGenerationContext under this key; without one, the next
            // line fails.
            UIGenerationContext context = (UIGenerationContext)Session["UIGenerationContext"];
            PropertyUIBuilder propertyInfo = context.Property;
            string controlId = context.DefineControl(propertyInfo.Name);
            EntityAssociation relatedQuery = propertyInfo.EntityProperty.IsAssociation ? propertyInfo.EntityProperty.Association : null;
            // The generated id is recorded before any markup is written.
            context.GeneratedControlID = controlId;

            string dataSourceId = null;
            if (relatedQuery != null)
            {
                // The data source id is defined from the property name plus "DataSource", so it is
                // a separate control id from the ComboBox's.
                dataSourceId = context.DefineControl(propertyInfo.Name + "DataSource");
                Write("<sq8:DataSource runat=\"server\" ID=\"");
                Write(ToStringHelper.ToStringWithCulture(dataSourceId));
                Write("\" QueryName=\"");
                // The related query's local name goes through GenerateQueryName and is
                // attribute-encoded before it is written.
                Write(ToStringHelper.ToStringWithCulture(HtmlAttributeEncode(GenerateQueryName(context, relatedQuery.RelatedQuery.Name.LocalName))));
                Write("\" >\r\n</sq8:DataSource>\r\n");
            }
            Write("<sq8:ComboBox runat=\"server\" ID=\"");
            Write(ToStringHelper.ToStringWithCulture(controlId));
            Write("\"");
            // A property that is not updatable produces a disabled ComboBox.
            if (!propertyInfo.EntityProperty.IsUpdatable)
            {
                Write(" Enabled=\"false\"");
            }
            if (relatedQuery != null)
            {
                Write(" DataSourceID=\"");
                Write(ToStringHelper.ToStringWithCulture(dataSourceId));
                Write("\" DataTextField=\"");
                // When the association has no display member, DataTextField is written as an empty
                // string.
                Write(ToStringHelper.ToStringWithCulture(relatedQuery.RelatedDisplayMember == null ? string.Empty : relatedQuery.RelatedDisplayMember.Name));
                Write("\" DataValueField=\"");
                // Key member names are joined with commas; for keys Id and Region, the result is
                // "Id,Region".
                Write(ToStringHelper.ToStringWithCulture(string.Join(",", relatedQuery.RelatedKeyMembers.Select(t => t.Name).ToArray())));
                Write("\"></sq8:ComboBox>\r\n");
            }
            else
            {
                // Without an association, the ComboBox gets two fixed items, True and False, whose
                // text and values are the same.
                Write(">\r\n<Items><sq8:ComboBoxItem Text=\"True\" Value=\"True\" /><sq8:ComboBoxItem Text=\"False\" Value=\"False\" /></Items>\r\n</sq8:ComboBox>\r\n");
            }
            // The binding is written after the control, in the same output.
            WriteBinding(propertyInfo, controlId);
            return this.GenerationEnvironment.ToString();
        }
    }
}
