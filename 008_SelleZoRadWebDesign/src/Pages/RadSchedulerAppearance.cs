namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the scheduler's appearance.</summary>
    public class RadSchedulerAppearance : ComponentPropertyPage
    {
    }
}
