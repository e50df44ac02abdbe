namespace SelleZo.Rad.Web.UI
{
    public partial class RadDatePicker
    {
        /// <summary>
        /// Clears the selected date. Used by 063's job settings editor.
        /// </summary>
        public void Clear()
        {
            SelectedDate = null;
        }
    }
}
