using System.Linq;

namespace SelleZo.Sequence.Forms.HtmlView
{
    /// <summary>
    /// Fills a form instance from an HTML form post: one row per posted row, each input field
    /// saved by the adapter of its type.
    /// </summary>
    public class HtmlFormDataAdapter
    {
        /// <summary>
        /// Adds the rows the reader reads to the instance, with their action and key.
        /// </summary>
        public void Fill(HtmlFormDataReader reader, FormInstance instance)
        {
            while (reader.Read())
            {
                FormInstanceRow row = instance.NewRow();
                row.ActionType = reader.ActionType;
                row.UniqueDataKey = reader.DataKey;

                foreach (InputField field in instance.Form.Fields.OfType<InputField>())
                {
                    InputFieldAdapter adapter = CreateAdapter(field);
                    adapter.SetOwner(field);
                    adapter.Save(reader, row);
                }
            }
        }

        private static InputFieldAdapter CreateAdapter(InputField field)
        {
            // The more derived field types are tested first.
            if (field is CheckBoxField)
            {
                return new CheckBoxFieldAdapter();
            }

            if (field is FileUploadField)
            {
                return new FileUploadFieldAdapter();
            }

            if (field is AdvancedComboField)
            {
                return new AdvancedComboFieldAdapter();
            }

            if (field is ListField)
            {
                return new ListFieldAdapter();
            }

            return new InputFieldAdapter();
        }
    }
}
