using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    /// <summary>
    /// A combo box item whose Value falls back to its Text when no value is set.
    /// </summary>
    public class ComboBoxItem : RadComboBoxItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ComboBoxItem"/> class.
        /// </summary>
        public ComboBoxItem()
            : base()
        {

        }

        /// <summary>
        /// Comboboxes the item.
        /// </summary>
        /// <param name="text">The text.</param>
        public ComboBoxItem(string text)
            : base(text)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ComboBoxItem"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="value">The value.</param>
        public ComboBoxItem(string text, string value)
            : base(text, value)
        {

        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public override string Value
        {
            get
            {
                string value = base.Value;

                // An empty value counts as unset.
                if (!string.IsNullOrEmpty(value))
                    return value;

                // In design mode an unset value stays empty instead of taking the text.
                if (!base.DesignMode)
                    return this.Text;

                return string.Empty;

            }
            set
            {
                base.Value = value;
            }
        }
    }
}
