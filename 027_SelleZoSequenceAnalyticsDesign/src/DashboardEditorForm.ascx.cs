using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Security;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Analytics.Design
{
	/// <summary>
	/// Hosts the per-tab dashboard editors and handles save, rename, delete and publish. The saved
	/// flag survives postbacks through view state.
	/// </summary>
	public class DashboardEditorForm : ComponentDesignerView<Dashboard>
	{

		#region Private Fields

		/// <summary>
		/// The dashboard store
		/// </summary>
		private IDashboardStateStore dashboardStore;
		/// <summary>
		/// The dashboard state
		/// </summary>
		private IDashboardState dashboardState;
		/// <summary>
		/// The saved
		/// </summary>
		private bool saved = true;
		/// <summary>
		/// The current tab index
		/// </summary>
		private int currentTabIndex;

		#endregion


		#region Protected Fields

		/// <summary>
		/// tabs update panel
		/// </summary>
		protected System.Web.UI.UpdatePanel TabsUpdatePanel;
		/// <summary>
		/// tab strip title label
		/// </summary>
		protected System.Web.UI.WebControls.Label TabStripTitleLabel;
		/// <summary>
		/// tab strip menu
		/// </summary>
		protected RadTabStrip DashboardMenuTabStrip;
		/// <summary>
		/// multi page holding the editors: dataview, filters, dimensions, kpi, visuals
		/// </summary>
		protected RadMultiPage EditorsMultiPage;
		/// <summary>
		/// data view page
		/// </summary>
		protected RadPageView DataViewPage;
		/// <summary>
		/// data view page editor
		/// </summary>
		protected DataColumnsEditorForm DataViewEditor;
		/// <summary>
		/// filters page
		/// </summary>
		protected RadPageView FiltersPage;
		/// <summary>
		/// filters page editor
		/// </summary>
		protected FiltersEditorForm FiltersEditor;
		/// <summary>
		/// dimensions Page
		/// </summary>
		protected RadPageView DimensionsPage;
		/// <summary>
		/// dimensions page editor 
		/// </summary>
		protected DimensionsEditorForm DimensionsEditor;
		/// <summary>
		/// kpi page
		/// </summary>
		protected RadPageView KpiPage;
		/// <summary>
		/// kpi page editor
		/// </summary>
		protected KpiEditorForm KpiEditor;
		/// <summary>
		/// visuals page
		/// </summary>
		protected RadPageView VisualsPage;
		/// <summary>
		/// visuals page editor
		/// </summary>
		protected VisualsEditorForm VisualsEditor;
		/// <summary>
		/// delete button
		/// </summary>
		protected System.Web.UI.WebControls.Button DeleteButton;
		/// <summary>
		/// RenameButton 
		/// </summary>
		protected System.Web.UI.WebControls.Button RenameButton;
		/// <summary>
		/// SaveButton
		/// </summary>
		protected System.Web.UI.WebControls.Button SaveButton;
		/// <summary>
		/// publish button
		/// </summary>
		protected System.Web.UI.WebControls.Button PublishButton;
		/// <summary>
		/// publish MRS button
		/// </summary>
		protected System.Web.UI.WebControls.Button PublishMRSButton;
		/// <summary>
		/// dashboard name hidden
		/// </summary>
		protected System.Web.UI.WebControls.HiddenField DashboardNameHidden;
		/// <summary>
		/// save and export button
		/// </summary>
		protected System.Web.UI.WebControls.Button SaveAndExportButton;
		/// <summary>
		/// export button
		/// </summary>
		protected System.Web.UI.WebControls.Button ExportButton;

		#endregion




		#region Properties

		/// <summary>
		/// Gets the DashboardStore.
		/// </summary>
		/// <value>
		/// The DashboardStore.
		/// </value>
		private IDashboardStateStore DashboardStore {
			get {
				// Resolved on first use and cached in the field for the rest of the request.
				return dashboardStore ?? (dashboardStore = GetService<IDashboardStateStore>());
			}
		}

		/// <summary>
		/// Gets the dashboard.
		/// </summary>
		/// <value>
		/// The dashboard.
		/// </value>
		private Dashboard Dashboard {
			get {
				// The state service is resolved once and cached, but the dashboard is read from it
				// on every access, so a dashboard replaced in the state shows up at once.
				return (dashboardState ?? (dashboardState = GetService<IDashboardState>())).Dashboard;
			}
		}

		#endregion





		#region Public Methods

		/// <summary>
		/// save to.
		/// save to instance of dashboard
		/// </summary>
		/// <param name="component">component that to be saved.</param>
		public override void SaveTo(Dashboard component)
		{
			// Collects every ComponentDesignerView<Dashboard> that is a direct child of a page
			// view, so each tab editor writes its part into the component. Editors nested deeper
			// inside a page view are not found.
			ComponentDesignerView<Dashboard>[] editors = EditorsMultiPage.PageViews.Cast<RadPageView>().SelectMany(s => s.Controls.OfType<ComponentDesignerView<Dashboard>>()).ToArray();
			foreach (ComponentDesignerView<Dashboard> editor in editors)
			{
				editor.SaveTo(component);
			}
			
			// The name comes from the hidden field that the rename wizard fills. It is applied
			// after the editors, so it overrides any name they set.
			component.Name = DashboardNameHidden.Value;
			// The entity model fragment is taken from the working dashboard in the state, not from
			// the editors.
			component.DataModel.EntityModelFragment = Dashboard.DataModel.EntityModelFragment;
		}

		#endregion




		#region Protected Methods

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.Load"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"></see> object that contains the event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			// On the first load the component is cloned into the store so edits work on a copy.
			// The first tab is selected, and the method returns before the observer is wired, so
			// changes are not tracked on that request.
			if (!Initialized)
			{
				//clone the data model workflow element then store it
				DashboardStore.StoreDashboard((Dashboard)Component.Clone());
				currentTabIndex = 0;
				Initialized = true;
				return;
			}

			// Load runs before postback events, so the tab click handler compares against the tab
			// shown before the click.
			currentTabIndex = DashboardMenuTabStrip.SelectedIndex;
			// Any change the observer reports marks the dashboard unsaved.
			GetService<IDashboardObserver>().DashboardModified += OnObserverDashboardModified;
		}

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.PreRender"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"></see> object that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			// Tabs after the first stay disabled until the data view has at least one column.
			bool enabled = Dashboard.DataView.Columns.Count > 0;

			// enable the tabs after the first one only if the dataview has columns
			for (int i = 1; i < DashboardMenuTabStrip.Tabs.Count; i++)
				DashboardMenuTabStrip.Tabs[i].Enabled = enabled;

			// define publish link
			OpenWindowOptions publishOptions = new OpenWindowOptions(this) {
				Url = "~/Web/UI/Analytics/Publishing/DashboardPublish.aspx",
				ShowStatusBar = false,
				ShowMenuBar = false,
				ShowLocation = false,
				ShowToolBar = false,
				ShowDirectories = false,
				Resizable = false,
				Scrollable = false,
				Name = "Publish",
				Center = true,
				Height = System.Web.UI.WebControls.Unit.Pixel(650),
				Width = System.Web.UI.WebControls.Unit.Pixel(900),
				QueryString = { 
					{ "workflowSpaceId", Request["workflowSpaceId"] },
					{ "dashboardId", Dashboard.Id.ToString() }
				},
			};

			// Emits the client function PublishDashboard, which opens the publish window. The
			// publish button handler calls it after saving.
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("function PublishDashboard()\n{\n\t");
			sb.Append(Page.ClientScript.GetOpenWindowReference(publishOptions));
			sb.Append("\n}\n");
			Page.ClientScript.RegisterClientScriptBlock(GetType(), "PublishDashboard", sb.ToString(), true);


			// The same options are reused for the reporting server page, so the size, window name
			// and query string carry over.
			publishOptions.Url = "~/Web/UI/Analytics/Publishing/DashboardPublishSSRS.aspx";

			sb = new System.Text.StringBuilder();
			sb.Append("function PublishDashboardSSRS()\n{\n\t");
			sb.Append(Page.ClientScript.GetOpenWindowReference(publishOptions));
			sb.Append("\n}\n");
			// The MRS publish handler calls PublishDashboardSSRS.
			Page.ClientScript.RegisterClientScriptBlock(GetType(), "publishDashboardSSRS", sb.ToString(), true);


			// Registered on every render, partial postbacks from the tab strip included, so the
			// editor height is adjusted each time.
			ScriptManager.RegisterStartupScript(DashboardMenuTabStrip, GetType(), "adjusEditortHeight", "AdjustEditorHeight();", true);

			// define Delete link
			DashboardDeleteWizardOptions deleteWindow = new DashboardDeleteWizardOptions(this) {
				DashboardId = Dashboard.Id,
				WorkflowSpaceId = new Guid(Request["workflowSpaceId"]),
				ClientCallback = @"function (val) { if(val != undefined) { top.close(); } }",
			};
			// The request must carry workflowSpaceId as a GUID, otherwise the Guid constructor
			// throws. The dialog callback closes the top window when it returns a value.
			DeleteButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(deleteWindow);

			// register client script to indicate the save status 
			bool showSaveMessage = saved || !IsPostBack;
			// Exposed to client script as var saved. The first request always reports true; later
			// ones follow the saved field.
			ScriptManager.RegisterClientScriptBlock(Page, Page.GetType(), "SaveStatus", string.Format("var saved = {0};", showSaveMessage.ToString().ToLower()), true);
			// Called last so the name shown reflects a rename or save done by this request's
			// handlers.
			RegisterRenameWizardScript();
		}
		#endregion




		#region StateManagement
		/// <summary>
		/// Saves the state of the view.
		/// </summary>
		/// <returns>The object that contains the saved state.</returns>
		protected override object SaveViewState()
		{
			// Layout is [0] base state (may be null) and [1] the saved flag. LoadViewState depends
			// on this exact shape.
			var state = new object[2];
			object baseState = base.SaveViewState();

			if ( baseState != null )
				state[0] = baseState;

			state[1] = saved;
			return state;
		}
		/// <summary>
		/// Loads the state of the view.
		/// </summary>
		/// <param name="savedState">The object that contains the saved state.</param>
		protected override void LoadViewState(object savedState)
		{
			// Expects the two-slot array written by SaveViewState; any other shape fails on the
			// cast or index.
			object[] state = (object[])savedState;

			if ( state[0] != null )
				base.LoadViewState(state[0]);

			if ( state[1] != null )
				saved = (bool)state[1];
		}
		#endregion


		#region Protected Event Args
		/// <summary>
		/// Fires when [save button click].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		protected void OnSaveButtonClick(object sender, EventArgs e)
		{
			// validate whole page
			if (!Page.IsValid)
			{
				((IUIService)Page).ShowMessage("Dashboard not saved.");
				// A validation failure leaves the saved flag unchanged.
				return;
			}


			// save the data model
			Save();
		}

		/// <summary>
		/// Fires when [publish button click].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		protected void OnPublishButtonClick(object sender, EventArgs e)
		{
			// validate whole page
			if (!Page.IsValid)
			{
				((IUIService)Page).ShowMessage("Dashboard not published.");
				return;
			}


			// Saves first so the publish window opens on the stored dashboard.
			Save();
			if (!saved)
				return;
			ScriptManager.RegisterStartupScript(DashboardMenuTabStrip, GetType(), "publish", "PublishDashboard();", true);

		}


		/// <summary>
		/// Fires when [publish MRS button click].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		protected void OnPublishMRSButtonClick(object sender, EventArgs e)
		{
			// validate whole page
			if (!Page.IsValid)
			{
				((IUIService)Page).ShowMessage("Dashboard not published.");
				return;
			}


			Save();
			if (!saved)
				return;
			// Uses the same script key as the other publish handler; only one of the two runs per
			// postback.
			ScriptManager.RegisterStartupScript(DashboardMenuTabStrip, GetType(), "publish", "PublishDashboardSSRS();", true);

		}

		/// <summary>
		/// Fires when [dashboard menu tab strip tab click].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="SelleZo.Rad.Web.UI.RadTabStripEventArgs"/> instance containing the event data.</param>
		protected void OnDashboardMenuTabStripTabClick(object sender, RadTabStripEventArgs e)
		{
			// Clicking the tab that is already shown does nothing.
			if (e.Tab.TabIndex == currentTabIndex)
				return;

			RadPageView current = DashboardMenuTabStrip.Tabs[currentTabIndex].PageView,
						target = e.Tab.PageView;

			// Single throws unless each page view holds exactly one IDashboardItemForm as a direct
			// child.
			IDashboardItemForm currentForm = current.Controls.OfType<IDashboardItemForm>().Single();
			IDashboardItemForm nextForm = target.Controls.OfType<IDashboardItemForm>().Single();
		}

		/// <summary>
		/// Fires when [rename button click].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		protected void OnRenameButtonClick(object sender, EventArgs e)
		{
			// An empty name is rejected, and both the name and the saved flag stay as they were.
			if (string.IsNullOrEmpty(DashboardNameHidden.Value))
			{
				((IUIService)Page).ShowMessage("Name can not be empty.");
				return;
			}

			// mark the dashboard as modified
			saved = false;
			// Renaming marks the dashboard unsaved. The new name lives on the working dashboard
			// until Save persists it.
			Dashboard.Name = DashboardNameHidden.Value;
		}

		/// <summary>
		/// Fires when [export button click].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		protected void OnExportButtonClick(object sender, EventArgs e)
		{
			// Export shares the save-then-export path.
			OnSaveAndExportClick(sender, e);
		}

		/// <summary>
		/// Fires when [save and export click].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		protected void OnSaveAndExportClick(object sender, EventArgs e)
		{
			Save();
			Export();
		}
		#endregion



		#region Attached Methods
		/// <summary>
		/// Saves this instance.
		/// </summary>
		private void Save()
		{
			Exception exception;

			// On failure the out exception carries the message, and saved keeps its old value, so
			// the client still sees unsaved changes.
			if (!Host.TrySave(this, out exception))
			{
				((IUIService)Page).ShowMessage(exception.Message);
				return;
			}

			saved = true;
		}



		/// <summary>
		/// Exports this instance.
		/// </summary>
		private void Export()
		{

		}

		/// <summary>
		/// Called when [observer dashboard modified].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void OnObserverDashboardModified(object sender, EventArgs e)
		{
			// Stays false until the next successful Save.
			saved = false;
		}

		/// <summary>
		/// Registers the rename wizard script.
		/// </summary>
		private void RegisterRenameWizardScript()
		{
			string dashboardName = Dashboard.Name;

			// Unsaved dashboards get a trailing asterisk, so "Sales" is shown as "Sales*".
			if (!saved)
				dashboardName = dashboardName + "*";

			// The name is HTML-encoded, then escaped for the script literal it is placed in.
			ScriptManager.RegisterStartupScript(DashboardMenuTabStrip, GetType(), "rename", "SetDashboardName('" + System.Web.HttpUtility.JavaScriptStringEncode(AntiXss.HtmlEncode(dashboardName)) + "');", true);

			var openWindowOption = new DashboardRenameWizardOptions(this) {
				ClientValueControl = DashboardNameHidden.ClientID,
				DashboardId = Dashboard.Id,
				WorkflowSpaceId = ((WorkflowSpace)Host.RootComponent).Id
			};


			// Reset to the plain name without the asterisk, because SaveTo and the rename handler
			// read this field.
			DashboardNameHidden.Value = Dashboard.Name;
			RenameButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(openWindowOption);
		}


		#endregion

	}

}
