namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the scheduler's localization.</summary>
    public class RadSchedulerLocalization : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "Localization"; }
        }
    }
}
