namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Picture indexes of the grid column builder's tree (as the other column nodes give theirs:
    /// 1 bound, 4 button, 9 template, 14 drop-down, ...): the edit command column's and the
    /// drop-down column's.
    /// </summary>
    internal static class GridColumnType
    {
        public const int EditCommandColumn = 5;
        public const int DropDownColumn = 14;
    }

    /// <summary>Picture indexes of the grid column builder's tree: the attachment column's.</summary>
    internal static class GridItemTypes
    {
        public const int AttachmentColumn = 17;
    }
}
