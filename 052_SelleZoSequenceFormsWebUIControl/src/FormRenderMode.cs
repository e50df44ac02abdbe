namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    /// <summary>
    /// How a <see cref="Form"/> is written: as the FormView table, or as the bare controls of its
    /// data row.
    /// </summary>
    public enum FormRenderMode
    {
        Table = 0,
        PlaceHolder = 1
    }
}
