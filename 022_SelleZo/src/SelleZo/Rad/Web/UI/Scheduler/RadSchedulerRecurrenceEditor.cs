namespace SelleZo.Rad.Web.UI
{
    /// <summary>The editor of an appointment's recurrence rule.</summary>
    public class RadSchedulerRecurrenceEditor : RadWebControl
    {
    }
}
