namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the scheduler's year view.</summary>
    public class RadSchedulerYearView : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "YearView"; }
        }
    }
}
