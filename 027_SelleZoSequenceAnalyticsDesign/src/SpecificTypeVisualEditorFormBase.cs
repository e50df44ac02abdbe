/*
 * Base for editor forms tied to one dashboard visual, which is kept only as an Id and looked up on
 * each access. The Visual setter clears Initialized, stores the Id and then calls the subclass's
 * Initialize. The Initialized flag lives in ViewState, and the Id is saved only while that flag is
 * true, so a subclass must set it for the selection to survive a postback.
 */
using System;
using System.Linq;

using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web;

namespace SelleZo.Sequence.Analytics.Design
{
    public abstract class SpecificTypeVisualEditorFormBase : SequenceUserControl
    {
        /// <summary>
        /// Command names shared with code that adds new chart, tabular and gauge visuals.
        /// </summary>
        internal const string AddNewChartVisualCommandName = "AddNewChartVisual";
        internal const string AddNewTabularVisualCommandName = "AddNewTabularVisual";
        internal const string AddNewGaugeVisualCommandName = "AddNewGaugeVisual";

        private Guid visualId;
        private IDashboardState dashboardState;

        internal event EventHandler VisualNameChanged;

        protected Dashboard Dashboard
        {
            get
            {
                if (dashboardState == null)
                    dashboardState = GetService<IDashboardState>();
                return dashboardState.Dashboard;
            }
        }

        protected bool Initialized
        {
            get { return ViewState.Get<bool>("Initialized"); }
            set { ViewState.Set<bool>("Initialized", value); }
        }

        /// <summary>
        /// Returns null when no visual has the stored Id, for example after the Id has been reset
        /// to Guid.Empty.
        /// </summary>
        internal Visual Visual
        {
            get
            {
                return
                    Dashboard.Visuals.SingleOrDefault(
                        v => v.Id == this.visualId);
            }

            set
            {
                Initialized = false;
                if (value != null)
                {
                    this.visualId = value.Id;
                    Initialize();
                }
                else
                    this.visualId = Guid.Empty;
            }
        }

        protected override void LoadViewState(object savedState)
        {
            // Expects the two-slot array written by SaveViewState. A null second slot leaves
            // visualId at its current value.
            var state = (object[])savedState;
            if (state[0] != null)
                base.LoadViewState(state[0]);
            if (state[1] != null)
                this.visualId = (Guid)state[1];
        }

        protected override object SaveViewState()
        {
            var state = new object[2];
            state[0] = base.SaveViewState();
            if (Initialized)
                state[1] = this.visualId;
            return state;
        }

        protected abstract void Initialize();

        /// <summary>
        /// Raises VisualNameChanged only when a handler is attached.
        /// </summary>
        internal void OnVisualNameChanged()
        {
            if (VisualNameChanged != null)
                VisualNameChanged(this, EventArgs.Empty);
        }
    }
}
