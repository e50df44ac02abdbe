namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    /// <summary>
    /// The forms grid's check box column; its editor (<see cref="GridCheckBoxColumnEditor"/>)
    /// binds the box to the column's DataField when the grid is registered for binding.
    /// </summary>
    public class GridCheckBoxColumn : SelleZo.Rad.Web.UI.GridCheckBoxColumn
    {
    }
}
