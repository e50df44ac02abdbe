namespace SelleZo.Rad.Web.UI
{
    public partial class RadComboBox
    {
        /// <summary>
        /// The first item whose value is the given one, or null. Written from its callers (063's
        /// job settings editor).
        /// </summary>
        public RadComboBoxItem FindItemByValue(string value)
        {
            return Items.FindItemByValue(value);
        }
    }
}
