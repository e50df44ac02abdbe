using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.HotOperations.Design.Web.UI.Activities.DynamicTask
{
	/// <summary>
	/// Specifies the editor for the Dynamic Task activity.
	/// </summary>
	public class DynamicTaskActivityEditor : ActivityDesignerView
	{
		/// <summary>
		/// -1 marks the index as not yet looked up; WizardPageIndex computes it once and caches it.
		/// </summary>
		int wizardPageIndex = -1;
		WizardForm wizardForm = null;
		WizardTemplatedPage currentPage = null;

		#region User Interface

		protected TabStrip Tabs;
		protected TabStripItem detailsTab;
		protected TabStripItem rolesTab;

		protected MultiView DynamicTaskView;
		protected View DetailsStep;
		protected DynamicTaskActivityDetails dynamicTaskActivityDetails;

		protected View RolesStep;
		protected DynamicTaskActivityRolesEditor rolesEditor;

		#endregion

		#region Events
		/// <summary>
		/// Event raised when active tab has been changed.
		/// </summary>
		public event EventHandler TabsSelectedIndexChanged;

		/// <summary>
		/// Event raised when active tab is about to be changed.
		/// </summary>
		public event EventHandler TabsSelectedIndexChanging;

		/// <summary>
		/// Event raised when active view is changed.
		/// </summary>
		public event EventHandler ActiveViewChanged;

		#endregion
		#region Public Properties

		/// <summary>
		/// Gets seleted tab index.
		/// </summary>
		public int SelectedTabIndex
		{
			get
			{
				EnsureChildControls();

				return Tabs.SelectedIndex;
			}
		}

		#endregion

		#region Private Properties
		/// <summary>
		/// Gets parent wizard form control.
		/// </summary>
		WizardForm WizardForm
		{
			get
			{
				if (wizardForm == null)
				{
					wizardForm = GetWizardForm(this);
				}

				return wizardForm;
			}
		}

		/// <summary>
		/// Gets current page.
		/// </summary>
		WizardTemplatedPage CurrentPage
		{
			get
			{
				if (currentPage == null)
				{
					currentPage = GetCurrentTemplatePage(this);
				}

				return currentPage;
			}
		}

		/// <summary>
		/// Gets wizard page index.
		/// </summary>
		public int WizardPageIndex
		{
			get
			{
				if (wizardPageIndex == -1)
				{
					// IndexOf returns -1 when the page is not found, so a missing page is looked
					// up again on every read.
					wizardPageIndex = WizardForm.WizardPages.IndexOf(CurrentPage);
				}

				return wizardPageIndex;
			}
		}
		#endregion

		/// <summary>
		/// Selects specified tab index.
		/// </summary>
		/// <param name="index">Tab index to select.</param>
		public void SelectTab(int index)
		{
			EnsureChildControls();

			Tabs.SelectedIndex = index;

			OnTabsSelectedIndexChanged(Tabs, null);
		}

		/// <summary>
		/// Saves properties back to an activity.
		/// </summary>
		/// <param name="workflowElement">The <see cref="Activity"/> to store into.</param>
		public override void SaveTo(Activity workflowElement)
		{
			base.SaveTo(workflowElement);

			dynamicTaskActivityDetails.SaveTo(workflowElement);
			rolesEditor.SaveTo(workflowElement);
		}

		#region Control Model

		/// <summary>
		/// When implemented in a derived class, creates child controls.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			DynamicTaskView.ActiveViewChanged += OnDynamicTaskViewActiveViewChanged;

			Tabs.SelectedIndexChanged += OnTabsSelectedIndexChanged;
			Tabs.SelectedIndexChanging += this.OnTabsSelectedIndexChanging;

			// The wizard's Next and Back buttons are taken over here so they move between tabs
			// before they move between wizard pages.
			WizardForm.NextButtonClick += OnWizardFormNextButtonClick;
			WizardForm.BackButtonClick += OnWizardFormBackButtonClick;

			if (!Initialized)
			{
				int selectedTab;

				// A missing or non-numeric SelectedTab leaves selectedTab at 0, so the first tab
				// opens by default.
				Int32.TryParse(Page.Request.QueryString["SelectedTab"], out selectedTab);

				// The view index and the tab index are set together so the shown view matches the
				// highlighted tab.
				DynamicTaskView.ActiveViewIndex = Tabs.SelectedIndex = selectedTab;

				DisplayNavigationButton();
				// Setting Initialized stops later postbacks from resetting the tab to the query
				// string value.
				Initialized = true;
			}
		}

		#endregion

		#region Event Handlers

		protected virtual void OnTabsSelectedIndexChanging(object sender, CancelEventArgs e)
		{
			// A tab switch is cancelled while validators fail, so invalid input cannot be left
			// behind on a hidden tab.
			if (!Page.IsValid)
			{
				e.Cancel = true;
			}

			if (TabsSelectedIndexChanging != null)
				TabsSelectedIndexChanging(this, new EventArgs());
		}

		protected virtual void OnTabsSelectedIndexChanged(object sender, EventArgs e)
		{
			DynamicTaskView.ActiveViewIndex = Tabs.SelectedIndex;

			if (TabsSelectedIndexChanged != null)
				TabsSelectedIndexChanged(this, new EventArgs());

			DisplayNavigationButton();
		}

		/// <summary>
		/// Cancel back navigation if current tab is not the first one.
		/// </summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnWizardFormBackButtonClick(object sender, WizardFormNavigationEventArgs e)
		{
			// Back goes to the previous tab, and only falls through to the previous wizard page
			// from the first tab.
			if (e.CurrentPageIndex == WizardPageIndex && SelectedTabIndex > 0)
			{
				SelectTab(SelectedTabIndex - 1);
				e.Cancel = true;

				// NextPageIndex is pinned to the current page as well as cancelling, so the wizard
				// stays on this page.
				e.NextPageIndex = e.CurrentPageIndex;
			}
		}

		/// <summary>
		/// Cancel navigation to next page and select next tab.
		/// </summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnWizardFormNextButtonClick(object sender, WizardFormNavigationEventArgs e)
		{
			// With invalid input Next does nothing here and the wizard handles the click itself.
			if (!Page.IsValid)
			{
				return;
			}

			if (e.CurrentPageIndex == WizardPageIndex)
			{
				// There is no upper bound check; DisplayNavigationButton hides Next on the last
				// tab, so this is not reached from there.
				SelectTab(SelectedTabIndex + 1);
				e.Cancel = true;

				e.NextPageIndex = e.CurrentPageIndex;
			}
		}

		private void OnDynamicTaskViewActiveViewChanged(object sender, EventArgs e)
		{
			if (ActiveViewChanged != null)
				ActiveViewChanged(sender, e);
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Display or hide wizard navigation buttons.
		/// </summary>
		void DisplayNavigationButton()
		{
			// This holds the last tab index, not the count, e.g. 2 tabs give 1.
			var totalTabs = Tabs.Tabs.Count - 1;
			var isFirstPage = WizardPageIndex == 0;

			var nextButton = CurrentPage.FooterTemplateContainer.FindControl<WizardButton>("Next");
			var backButton = CurrentPage.FooterTemplateContainer.FindControl<WizardButton>("Back");

			if (backButton != null)
				backButton.Visible = !(SelectedTabIndex == 0 && isFirstPage);

			if (nextButton != null)
				nextButton.Visible = !(SelectedTabIndex == totalTabs);
		}

		/// <summary>
		/// Walks up the parent chain and returns the nearest WizardTemplatedPage, or null if the
		/// control is not inside one.
		/// </summary>
		private WizardTemplatedPage GetCurrentTemplatePage(Control control)
		{
			if (control is WizardTemplatedPage)
			{
				return control as WizardTemplatedPage;
			}

			if (control.Parent == null)
			{
				return null;
			}

			return GetCurrentTemplatePage(control.Parent);
		}

		private WizardForm GetWizardForm(Control control)
		{
			if (control is WizardForm)
			{
				return control as WizardForm;
			}

			if (control.Parent == null)
			{
				return null;
			}

			return GetWizardForm(control.Parent);
		}

		#endregion
	}
}
