namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the scheduler's advanced form settings.</summary>
    public class RadSchedulerAdvancedForm : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "AdvancedForm"; }
        }
    }
}
