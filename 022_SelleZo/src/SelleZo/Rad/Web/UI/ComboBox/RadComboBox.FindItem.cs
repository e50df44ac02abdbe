namespace SelleZo.Rad.Web.UI
{
    public partial class RadComboBox
    {
        /// <summary>
        /// The first item whose value is the given one, or null. Used by 063's job settings
        /// editor.
        /// </summary>
        public RadComboBoxItem FindItemByValue(string value)
        {
            return Items.FindItemByValue(value);
        }

        /// <summary>The first item whose text is the given one, or null (035's visual editors).</summary>
        public RadComboBoxItem FindItemByText(string text)
        {
            return Items.FindItemByText(text);
        }

        /// <summary>The first item whose text is the given one, compared with or without case, or null.</summary>
        public RadComboBoxItem FindItemByText(string text, bool ignoreCase)
        {
            return Items.FindItemByText(text, ignoreCase);
        }

        /// <summary>The position of the first item whose value is the given one, compared with case when
        /// caseSensitive is true and without it otherwise, or -1.</summary>
        public int FindItemIndexByValue(string value, bool caseSensitive)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (string.Equals(Items[i].Value, value, caseSensitive ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>The position of the first item whose value is the given one, or -1.</summary>
        public int FindItemIndexByValue(string value)
        {
            return Items.FindItemIndexByValue(value);
        }
    }
}
