namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the scheduler's month view.</summary>
    public class RadSchedulerMonthView : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "MonthView"; }
        }
    }
}
