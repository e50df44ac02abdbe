namespace SelleZo.Rad.Web.UI
{
    /// <summary>Texts a combo box shows under its items.</summary>
    public class RadComboBoxLocalization
    {
        public RadComboBoxLocalization()
        {
            ShowMoreFormatString = "Items <b>1</b>-<b>{0}</b> out of <b>{1}</b>";
            NoMatches = "No matches";
            MoreItemsWithoutTotalRowCount = "More items are available";
            NoMoreItemsWithoutTotalRowCount = "No more items";
        }

        /// <summary>{0}: the last item shown, {1}: the number of items in all.</summary>
        public string ShowMoreFormatString { get; set; }

        public string NoMatches { get; set; }

        /// <summary>Shown when more items follow but their number is not known.</summary>
        public string MoreItemsWithoutTotalRowCount { get; set; }

        /// <summary>Shown when the last items have been sent and their number is not known.</summary>
        public string NoMoreItemsWithoutTotalRowCount { get; set; }
    }
}
