namespace SelleZo.Sequence.Forms.HtmlView
{
    /// <summary>
    /// Represents the FormField adapter to an input Form Field: copies the posted value of the
    /// field into its instance in a form instance row.
    /// </summary>
    public class InputFieldAdapter : FormFieldAdapter<InputField>
    {
        /// <summary>
        /// Form Item Value name: the input is posted under the field name.
        /// </summary>
        protected virtual string InputFieldName { get { return this.Field.Name; } }

        /// <summary>
        /// Saves the value.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="row">The row.</param>
        public virtual void Save(HtmlFormDataReader reader, FormInstanceRow row)
        {
            // Browsers post no value for a disabled input, so a field that was not posted keeps
            // its value.
            if (reader.HasValue(this.InputFieldName))
            {
                row.Field<InputFieldInstance>(this.Field).Value = reader.GetValue(this.InputFieldName);
            }
        }
    }
}
