/*
 * Lets the user link a visual to one of the data stream's KPIs. On init it registers itself with
 * the editor as the KPI editor, and SelectedKpi reads the list box selection. The list holds a "-
 * None -" entry with an empty value, followed by each KPI of the root data stream, with the
 * visual's current KPI preselected. Add and Edit open a KPI wizard dialog on the client. Their
 * server click handlers rebuild the list and reselect the new or edited KPI. SaveTo stores the
 * selection as the visual's KpiReference, or clears it when None is chosen.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.DataStreams.Design.Views.Dashboards;
using SelleZo.Sequence.Design.Drawing;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
	public class VisualKPI : VisualComponentDesignerView, IVisualKpiEditor
	{
		#region HTML Mappings
		protected Button AddButton;
		protected Button EditButton;
		/// <summary>
		/// The add wizard writes the new KPI's ID here, because this field is named as its
		/// ClientValueControl.
		/// </summary>
		protected HiddenField NewVisualKPIHiddenField;
		protected ListBox Kpis;
		protected VisualPreviewView VisualPreview;
		#endregion

		#region Events
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			Editor.SetVisualKpiEditor(this);
		}
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			AddButton.Click += new EventHandler(OnAddKpiClick);
			EditButton.Click += new EventHandler(OnEditKpiClick);

			Kpis.SelectedIndexChanged += new EventHandler(OnKpisSelectedIndexChanged);
			// Initialized is set at the end of the first pre-render, so the list is built here
			// only on the first load and later loads keep the existing items.
			if (!Initialized)
			{
				InitKpisList(Kpis);
			}
		}
		protected override void OnPreRender(EventArgs e)
		{
			Kpis.RegisterControlOnClient(this);
            NewVisualKPIHiddenField.RegisterControlOnClient(this);
			ScriptManager.GetCurrent(Page).RegisterShowModalDialogScriptBlock(this);

			if (!Initialized)
			{
				InitButtons();
				Initialized = true;
			}
			// With no selection there is nothing to edit, so Edit is disabled whatever earlier
			// steps set.
			if (Kpis.SelectedIndex == -1)
			{
				this.EditButton.Enabled = false;
			}
			base.OnPreRender(e);
		}

		#endregion

		#region VisualComponentDesignerView Members
		public override void SaveTo(Visual visual)
		{
			if (!Page.IsValid)
			{
				// Designer page validation
				return;
			}
			if (!string.IsNullOrWhiteSpace(Kpis.SelectedValue))
			{
                Guid kpiId = Guid.Empty;
                // If the value does not parse, kpiId keeps Guid.Empty and the reference is built
                // with it.
                Guid.TryParse(Kpis.SelectedValue, out kpiId);
                visual.KpiReference = new KpiReference(kpiId);
			}
			else
				visual.KpiReference = null;
		}
		#endregion

		#region Event Handlers

		protected void OnAddKpiClick(object sender, EventArgs e)
		{
			OnRefresh(NewVisualKPIHiddenField.Value);
		}

		protected void OnEditKpiClick(object sender, EventArgs e)
		{
			OnRefresh(Kpis.SelectedValue);
		}

		private void OnRefresh(string selectedValue)
		{
			ListBox kpisListBox = Kpis;

			InitKpisList(kpisListBox);

			if (kpisListBox.Items.Count > 0)
			{
				// Example: after the add wizard puts a new KPI's ID in the hidden field, the
				// rebuilt list contains that ID. TrySetSelectedValue selects it and the handler
				// rewires Edit for it. An empty or unknown value leaves the default selection from
				// InitKpisList.
				if (!string.IsNullOrEmpty(selectedValue) && kpisListBox.TrySetSelectedValue(selectedValue))
				{
					OnKpisSelectedIndexChanged(kpisListBox, EventArgs.Empty);
				}
			}
		}

		#endregion

		#region Private Methods
		private void InitButtons()
		{
            // The data stream ID in the query string points the wizard at the current stream, and
            // IsNew opens it in create mode.
            var wizardSettings = new DashboardSuiteKPIWizardOptions(this, "dataStreamId=" + ((DataStream)Host.RootComponent).Id);
            wizardSettings.ClientValueControl = "NewVisualKPIHiddenField";
			wizardSettings.IsNew = true;
			AddButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(wizardSettings);
			// Runs the selection handler once so Edit starts out matching the initial selection;
			// the handler does not read its event arguments.
			OnKpisSelectedIndexChanged(Kpis, null);
		}

		private void InitKpisList(ListBox kpis)
		{
			DataStream dataStream = (DataStream)Host.RootComponent;
			Visual visual = (Visual)Host.Designer.Component;
			Kpis.Items.Clear();
			ListItem noneItem = new ListItem("- None -", string.Empty);
			Kpis.Items.Add(noneItem);
			foreach (var kpi in dataStream.Kpis)
			{
				ListItem item = new ListItem(kpi.Name, kpi.Id.ToString());
				Kpis.Items.Add(item);
			}

			// A visual without a KPI reference, or with one whose KPI is unresolved, falls back to
			// the None entry with Edit disabled.
			if (visual.KpiReference != null && visual.KpiReference.KPI != null)
			{
				Kpis.Items.FindByValue(visual.KpiReference.KPI.Id.ToString()).Selected = true;
			}
			else
			{
				Kpis.Items[0].Selected = true;
				EditButton.Enabled = false;
			}

			Kpis.Focus();
		}
		#endregion
		#region Actions Handlers

		protected void OnKpisSelectedIndexChanged(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(Kpis.SelectedValue))
			{
				EditButton.Enabled = true;

				DashboardSuiteKPIWizardOptions wizardSettings = new DashboardSuiteKPIWizardOptions(this,
																		"dataStreamId=" + ((DataStream)Host.RootComponent).Id);
				// For Edit, the wizard writes back into the list box itself, which OnEditKpiClick
				// then reads as the value to reselect.
				wizardSettings.ClientValueControl = "Kpis";
				EditButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(wizardSettings);
			}
			else
				EditButton.Enabled = false;
		}
		#endregion
		#region IVisual Members
		Guid IVisualKpiEditor.SelectedKpi
		{
			get
			{
                Guid kpi;
                // The None entry's empty value fails to parse, so no KPI yields Guid.Empty.
                if (!Guid.TryParse(Kpis.SelectedValue, out kpi))
                    return Guid.Empty;

                return kpi;
			}
		} 
		#endregion
	}
}
