/*
 * Abstract grid base that adds a userFilterable widget option, kept in view state, defaulting to
 * true and raising NotifyPropertyChanged when it changes.
 */
using System.Web.UI;

namespace SelleZo.Sequence.Flowtime.Controls
{
    public abstract class FilterableGridControl : GridControl
    {
        [WidgetOption("userFilterable")]
        public virtual bool UserFilterable
        {
            get { return ViewState.Get<bool>("UserFilterable", true); }
            set
            {
                if (value != UserFilterable)
                    NotifyPropertyChanged("UserFilterable");

                ViewState.Set<bool>("UserFilterable", value);
            }
        }
    }
}
