namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the scheduler's timeline view.</summary>
    public class RadSchedulerTimelineView : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "TimelineView"; }
        }
    }
}
