namespace SelleZo.Sequence.Forms.HtmlView
{
    /// <summary>
    /// Represents the FormField adapter to a List Form Field: the selected value and its display
    /// text are posted under two names.
    /// </summary>
    public class ListFieldAdapter : InputFieldAdapter
    {
        /// <summary>
        /// Form Item Text name: "textbox" followed by the field name.
        /// </summary>
        protected virtual string InputFieldTextName { get { return "textbox" + this.Field.Name; } }

        /// <summary>
        /// Saves the value and the text.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="row">The row.</param>
        public override void Save(HtmlFormDataReader reader, FormInstanceRow row)
        {
            var field = row.Field<ListFieldInstance>(this.Field);

            if (reader.HasValue(this.InputFieldName))
            {
                field.Value = reader.GetValue(this.InputFieldName);
                field.TextValue = reader.GetValue(this.InputFieldTextName);
            }
        }
    }
}
