namespace SelleZo.Rad.Web.Design
{
    /// <summary>Descriptions of the designer transactions (as the design host's undo list shows them).</summary>
    internal static class Constants
    {
        public const string TreeListChangeSortOrder = "Change RadTreeList settings";
        public const string TreeListChangeAllowPaging = "Change RadTreeList paging";
        public const string TreeListChangeAllowSorting = "Change RadTreeList sorting";
    }
}
