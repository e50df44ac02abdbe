namespace SelleZo.Rad.Web.UI
{
    /// <summary>A pane of a splitter (one of the controls whose size a persistence manager keeps).</summary>
    public class RadPane : RadWebControl
    {
    }
}
