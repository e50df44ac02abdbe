namespace SelleZo.Rad.Web.UI
{
    /// <summary>The zone of a splitter pane that holds sliding panes.</summary>
    public class RadSlidingZone : RadWebControl
    {
    }
}
