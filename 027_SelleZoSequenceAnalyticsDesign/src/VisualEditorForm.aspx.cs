/*
 * Hosts one of three specific-type visual editors in a MultiView and shows the one matching the
 * visual passed to SetVisual. Name changes from the active editor are relayed to the label and
 * re-raised as VisualNameChanged. An Initialized flag kept in ViewState decides panel visibility
 * on the first render.
 */
namespace SelleZo.Sequence.Analytics.Design
{
	using System;
	using System.Linq;
	using System.Web.UI;
	using System.Web.UI.WebControls;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Design.Web;

	public partial class VisualEditorForm : SequenceUserControl
	{
		public event EventHandler VisualNameChanged;

		/// <summary>
		/// An instance field, so it holds a value only in requests where SetVisual was called with
		/// a visual.
		/// </summary>
		private Guid? visualId = null;

		private SpecificTypeVisualEditorFormBase CurrentVisualEditor
		{
			get
			{
				// Each view holds at most one specific-type editor; SingleOrDefault throws if a
				// view holds more. This is null when no view is active (Mono's GetActiveView throws then).
				return this.VisualTypeEditorMultiView.ActiveViewIndex < 0 ? null : this.VisualTypeEditorMultiView.GetActiveView()
                    ?.Controls.OfType<SpecificTypeVisualEditorFormBase>().SingleOrDefault();
			}
		}

		internal void SetVisual(Visual visual)
		{
			if (visual != null)
			{
			    visualId = visual.Id;
			    if (visual is ChartVisual)
			    {
			        // View indexes are 0 for chart, 1 for tabular and 2 for gauge; any other type
			        // keeps the current view.
			        this.VisualTypeEditorMultiView.ActiveViewIndex = 0;
			    }
			    else if(visual is TabularVisual)
			    {
			        this.VisualTypeEditorMultiView.ActiveViewIndex = 1;
			    }
                else if(visual is GaugeVisual)
                {
                    this.VisualTypeEditorMultiView.ActiveViewIndex = 2;
                }

			    this.VisualNameLabel.Text = visual.Name;
				this.CurrentVisualEditor.Visual = visual;
			}
			else
			{
				// Resetting Initialized lets the next OnPreRender recompute panel visibility.
				this.Initialized = false;
				if (this.CurrentVisualEditor != null)
				{
					this.CurrentVisualEditor.Visual = null;
				}
			}

			VisualEditorFormPanel.Visible = visual != null;
		}

		public void OnVisualNameChanged()
		{
			if (this.VisualNameChanged != null)
			{
				this.VisualNameChanged.Invoke(this, EventArgs.Empty);
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			if (this.CurrentVisualEditor != null)
			{
				// Subscribed on every load, since event handlers are not kept across postbacks.
				this.CurrentVisualEditor.VisualNameChanged += OnCurrentVisualEditorVisualNameChanged;
			}
		}

	    protected override void OnPreRender(EventArgs e)
	    {
            if(visualId.HasValue && CurrentVisualEditor != null)
            { 
                // Runs only when a visual was set in this request and an editor is active, so the
                // client script AdjustToBodyHeight gets the panel's client id.
                ScriptManager.RegisterStartupScript(VisualEditorFormPanel, VisualEditorFormPanel.GetType(),
                    "adjustVisualEditorFormPanel",
                    string.Format("AdjustToBodyHeight('#{0}');", VisualEditorFormPanel.ClientID), true);
                
            }

            if (!this.Initialized)
	        {
	            VisualEditorFormPanel.Visible = visualId.HasValue;
                this.Initialized = true;
	        }
        }

		private void OnCurrentVisualEditorVisualNameChanged(object sender, EventArgs e)
		{
			// Reads the name back from the editor's visual before notifying listeners, so the
			// label is current when they run.
			this.VisualNameLabel.Text = this.CurrentVisualEditor.Visual.Name;
			this.OnVisualNameChanged();
		}

		private bool Initialized
		{
			get { return this.ViewState.Get<bool>("Initialized"); }
			set { this.ViewState.Set<bool>("Initialized", value); }
		}
	}
}
