namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the scheduler's appointment settings.</summary>
    public class RadSchedulerAppoitment : ComponentPropertyPage
    {
    }
}
