/*
 * Runs a one-page dialog with tabs for the data model's imports, OData services and query caching,
 * each editor being a control on the first wizard page. The tab strip switches a MultiView and
 * refuses to change tabs while the page is invalid. On the first request the model is deserialized
 * from the URL. On OK, each editor's Save writes into the shared design-time model, and a small
 * page written straight to the response returns the serialized model to the opener and closes the
 * dialog.
 */
using System;
using System.Web;
using System.Web.Compilation;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Design.Web.UI.WebControls;
// using ItemCheckedEventArgs = SelleZo.Sequence.Design.Web.UI.WebControls.ItemCheckedEventArgs; (no part declares it and nothing here uses it)
using ValidationSummary = SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Runtime.Configuration;
using SelleZo.Sequence.Specialized;
using SelleZo.Sequence.Web.Utility;
using Microsoft.CSharp;


namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	public class DataModelOptionsWizard : DataModelBasePage, IComponentWizardView, IComponentDesignerView
	{
		protected WizardForm WizardForm;
		protected WizardTemplatedPage DataSourcesListPage;
		protected UpdateProgress UpdateProgress1;

		#region Properties

		/// <summary>
		/// Each editor is found by ID on the first wizard page whenever it is read.
		/// </summary>
		private ImportsListEditor ImportsEditor
		{
			get { return WizardForm.WizardPages[0].FindControl<ImportsListEditor>("ImportsListEditorControl"); }
		}

		private ODataServicesEditor ODataServicesEditor
		{
			get { return WizardForm.WizardPages[0].FindControl<ODataServicesEditor>("ODataServicesEditorControl"); }
		}

		private CachingQueriesEditor CachingQueriesEditor
		{
			get { return WizardForm.WizardPages[0].FindControl<CachingQueriesEditor>("CachingQueriesEditorControl"); }
		}

		private TabStrip Tabs
		{
			get { return WizardForm.WizardPages[0].FindControl<TabStrip>("Tabs"); }
		}		
		
		private MultiView DataModelOptionsView
		{
			get { return WizardForm.WizardPages[0].FindControl<MultiView>("DataModelOptionsView"); }
		}

		/// <summary>
		/// Kept in view state so the first tab is forced only once, and postbacks keep the tab the
		/// user chose.
		/// </summary>
		private bool Initialized
		{
			get { return ViewState.Get<bool>("Initialized"); }
			set { ViewState.Set("Initialized", value); }
		}
		#endregion

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// Wired each time the child controls are created, since subscriptions are not kept
			// between requests.
			Tabs.SelectedIndexChanged += OnTabsSelectedIndexChanged;
			Tabs.SelectedIndexChanging += OnTabsSelectedIndexChanging;
			if (!Initialized)
			{
				DataModelOptionsView.ActiveViewIndex = Tabs.SelectedIndex = 0;
				Initialized = true;
			}		
		}

		protected override void OnLoad(EventArgs e)
		{
			if (!IsPostBack)
			{
				var data = new DataModelOptionsWizardModalDialogOptions(this, Request.Url.Query);
				// On postbacks the model comes from the hidden field read by the base page
				// instead.
				DataModel = Utils.DataModelDeserializer(data.Object);
			}
			WizardForm.CancelButtonClick += OnCancelButtonClick;
			WizardForm.OkButtonClick += OnOkButtonClick;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// Using += keeps any classes already set on the header.
			Wizard.HeaderStyle.CssClass += " withTabs";
		}

		public override void OnHostCreated()
		{
			base.OnHostCreated();
			// Registers the imports editor's validation summary as a host service, so code with
			// access to the host can reach it by type.
			Host.AddService(typeof(ValidationSummary), ImportsEditor.FindControl<ValidationSummary>("ControlValidationSummary"));
		}

		private void OnOkButtonClick(object sender, EventArgs e)
		{
			if (!Page.IsValid)
			{
				return;
			}

			// All three saves must run before DataModelString is read, because reading it
			// serializes the factory's state at that moment.
			this.ImportsEditor.Save();
			this.ODataServicesEditor.Save();
			this.CachingQueriesEditor.Save();

			Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			Response.Write("window.returnValue=");
			Response.Write(DataModelString.EncloseJsValueString());
			Response.Write(";\n");
			Response.Write("top.closeDialog(window)\n");
			Response.Write("\n//-->\n</script></head><body></body></html>");
			// Response.End stops page processing, so only this script page reaches the browser.
			Response.End();
		}

		/// <summary>
		/// Closes the dialog without a return value, and no editor's Save is called.
		/// </summary>
		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			Response.Write("top.closeDialog(window)\n");
			Response.Write("\n//-->\n</script></head><body></body></html>");
			Response.End();
		}

		protected virtual void OnTabsSelectedIndexChanging(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Keeps the user on the current tab until its validators pass.
			if (!Page.IsValid)
			{
				e.Cancel = true;
			}
		}

		protected virtual void OnTabsSelectedIndexChanged(object sender, EventArgs e)
		{
			// Keeps the visible view in step with the tab, so tab 2 shows view 2.
			DataModelOptionsView.ActiveViewIndex = Tabs.SelectedIndex;
		}

		#region IComponentWizardView Members

		/// <summary>
		/// Both flags return false, and the page attaches its own OK and Cancel handlers in OnLoad.
		/// </summary>
		public bool AutoAttachSaveEvents
		{
			get { return false; }
		}

		public bool AutoAttachCancelEvents
		{
			get { return false; }
		}

		public WizardForm Wizard
		{
			get { return WizardForm; }
		}

		public void SaveTo(object component)
		{
		}

		#endregion
	}
}
