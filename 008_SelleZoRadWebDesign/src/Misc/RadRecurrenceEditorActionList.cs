namespace SelleZo.Rad.Web.Design
{
    /// <summary>Smart-tag actions of the scheduler's recurrence editor: the web controls' common actions for the "Scheduler" product.</summary>
    public class RadRecurrenceEditorActionList : RadWebControlDesignerActionList
    {
        public RadRecurrenceEditorActionList(RadSchedulerRecurrenceEditorDesigner designer)
            : base(designer, designer.Component)
        {
        }

        protected override string ProductName
        {
            get { return "Scheduler"; }
        }
    }
}
