namespace SelleZo.Rad.Web.UI
{
    public partial class GridHeaderContextMenu
    {
        private RadNumericTextBox filterNumericBoxFirstCondition;

        /// <summary>The number box of the first condition of the menu's filter, in the grid's culture.</summary>
        public RadNumericTextBox FilterNumericBoxFirstCondition
        {
            get
            {
                if (filterNumericBoxFirstCondition == null)
                {
                    filterNumericBoxFirstCondition = new RadNumericTextBox { ID = "HCFMRNTBFirstCond" };
                    if (owner != null)
                    {
                        filterNumericBoxFirstCondition.Culture = owner.Culture;
                    }
                }
                return filterNumericBoxFirstCondition;
            }
        }
    }
}
