namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    // The forms grid's columns, as GridCheckBoxColumn is, used by 039's table views
    // (the drop-down and masked columns by 051's column converters).

    public class GridBoundColumn : SelleZo.Rad.Web.UI.GridBoundColumn
    {
    }

    public class GridButtonColumn : SelleZo.Rad.Web.UI.GridButtonColumn
    {
    }

    public class GridNumericColumn : SelleZo.Rad.Web.UI.GridNumericColumn
    {
    }

    public class GridDateTimeColumn : SelleZo.Rad.Web.UI.GridDateTimeColumn
    {
    }

    public class GridDropDownColumn : SelleZo.Rad.Web.UI.GridDropDownColumn
    {
    }

    public class GridMaskedColumn : SelleZo.Rad.Web.UI.GridMaskedColumn
    {
    }

    /// <summary>
    /// The attachment column; <see cref="AttachmentDataField"/> names the field that holds the
    /// attachment.
    /// </summary>
    public class GridAttachmentColumn : SelleZo.Rad.Web.UI.GridAttachmentColumn
    {
        public string AttachmentDataField { get; set; }
    }
}
