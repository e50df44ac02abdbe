/*
 * Adds to the recurrence editor a date format kept in ViewState, defaulting to d, the standard
 * short date pattern of the current culture.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The editor of an appointment's recurrence rule.</summary>
    public class RadSchedulerRecurrenceEditor : RecurrenceEditor
    {
        public virtual string DateFormat
        {
            get { return GetViewStateValue("DateFormat", "d"); }
            set { ViewState["DateFormat"] = value; }
        }
    }
}
