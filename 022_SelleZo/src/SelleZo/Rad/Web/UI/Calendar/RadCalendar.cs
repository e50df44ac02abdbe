namespace SelleZo.Rad.Web.UI
{
    /// <summary>A calendar of days to pick from (one of the controls whose state a persistence manager keeps).</summary>
    public class RadCalendar : RadWebControl
    {
    }
}
