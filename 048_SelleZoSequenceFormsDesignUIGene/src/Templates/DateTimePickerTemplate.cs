namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    /// <summary>
    /// Writes a DateTimePicker bound to the property, disabled when the property can't be updated, with a
    /// required field validator when it must be filled.
    /// </summary>
    public class DateTimePickerTemplate : UIGenerator
    {
        public override string TransformText()
        {
            UIGenerationContext g = (UIGenerationContext)Session["UIGenerationContext"];
            var property = g.Property;
            var controlId = g.DefineControl(property.Name);
            g.GeneratedControlID = controlId;

            Write("<sq8:DateTimePicker runat=\"server\" ID=\"");
            Write(ToStringHelper.ToStringWithCulture(controlId));
            Write("\"");
            if (!property.EntityProperty.IsUpdatable)
            {
                Write(" Enabled=\"false\"");
            }
            Write("></sq8:DateTimePicker>\r\n");
            WriteBinding(property, controlId);
            return this.GenerationEnvironment.ToString();
        }
    }
}
