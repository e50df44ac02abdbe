namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the scheduler's export settings.</summary>
    public class RadSchedulerExportSettings : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "ExportSettings"; }
        }
    }
}
