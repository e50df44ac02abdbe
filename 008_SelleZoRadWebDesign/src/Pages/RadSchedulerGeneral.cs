namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the scheduler.</summary>
    public class RadSchedulerGeneral : ComponentPropertyPage
    {
    }
}
