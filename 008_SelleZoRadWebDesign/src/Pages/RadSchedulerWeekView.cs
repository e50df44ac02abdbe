namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the scheduler's week view.</summary>
    public class RadSchedulerWeekView : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "WeekView"; }
        }
    }
}
