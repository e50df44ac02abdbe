namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    /// <summary>
    /// Writes the forms' control of <see cref="TagName"/> bound to the property, disabled when the
    /// property can't be updated, with a required field validator when it must be filled.
    /// </summary>
    public abstract class PropertyControlTemplate : UIGenerator
    {
        protected abstract string TagName { get; }

        public override string TransformText()
        {
            UIGenerationContext g = (UIGenerationContext)Session["UIGenerationContext"];
            var property = g.Property;
            var controlId = g.DefineControl(property.Name);
            g.GeneratedControlID = controlId;

            Write("<sq8:" + TagName + " runat=\"server\" ID=\"");
            Write(ToStringHelper.ToStringWithCulture(controlId));
            Write("\"");
            if (!property.EntityProperty.IsUpdatable)
            {
                Write(" Enabled=\"false\"");
            }
            Write("></sq8:" + TagName + ">\r\n");
            WriteBinding(property, controlId);
            return this.GenerationEnvironment.ToString();
        }
    }
}
