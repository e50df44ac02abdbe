using System.ComponentModel;
using SelleZo.Rad.Web.UI.Scheduler;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>An editor of a recurrence rule.</summary>
    public class RecurrenceEditor : RadWebControl
    {
        /// <summary>The rule being edited.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RecurrenceRule RecurrenceRule { get; set; }
    }
}
