namespace SelleZo.Sequence.Forms.HtmlView
{
    /// <summary>
    /// Represents the FormField adapter to CheckBox Form Field, implements Save method. 
    /// </summary>
    public sealed class CheckBoxFieldAdapter : InputFieldAdapter
    {
        /// <summary>
        /// Saves the value.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="row">The row.</param>
        public override void Save(HtmlFormDataReader reader, FormInstanceRow row)
        {
            // The row's instance of this field is taken; the stored value
            // comes straight from the submitted input, with no conversion.
            var field = row.Field<InputFieldInstance>(this.Field);

            field.Value = reader.GetValue(this.InputFieldName);
        }
    }
}
