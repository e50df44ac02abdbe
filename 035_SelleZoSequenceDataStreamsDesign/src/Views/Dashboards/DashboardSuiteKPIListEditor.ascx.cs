/*
 * Lists the data stream's KPIs sorted by name and offers Add, Edit and Remove. Add and Edit open
 * the KPI dialog in the browser, using options built from the current query string. The hidden
 * NewKPIField is the add dialog's client value control, and the list box is the edit dialog's.
 * Their server clicks rebind the list from the component and reselect the affected KPI. Remove
 * deletes straight from the component, and each selection change updates the buttons and raises
 * KPIListSelectedIndexChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    public partial class DashboardSuiteKPIListEditor : ComponentDesignerWizardView<DataStream>
    {
        WizardForm wizardForm;

        /// <summary>
        /// Used on first render to pick the list item by its text; empty means the first item is
        /// selected instead.
        /// </summary>
        public string SelectedKPIName
        {
            get { return ViewState.Get<string>("SelectedKPIName"); }
            private set { ViewState.Set("SelectedKPIName", value); }
        }

        protected WizardForm WizardForm
        {
            get { return wizardForm ?? (wizardForm = GetWizardForm(this)); }
        }

        public override WizardForm Wizard
        {
            get { return WizardForm; }
        }

        /// <summary>
        /// Raised whenever the selection-changed handler runs, both for user changes and after a
        /// refresh reselects an item.
        /// </summary>
        internal event EventHandler KPIListSelectedIndexChanged;

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            AddButton.Click += OnAddButtonClick;
            EditButton.Click += OnEditButtonClick;
            RemoveButton.Click += OnRemoveButtonClick;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            this.RegisterControlOnClient(KPIList);
            this.RegisterControlOnClient(NewKPIField);

            Page.ClientScript.RegisterShowModalDialogScriptBlock(this);


            // First render only: bind, restore the selection, and give Add a client script that
            // opens the KPI dialog in new mode.
            if (!Initialized)
            {
                BindKPIList();

                if (String.IsNullOrEmpty(SelectedKPIName))
                {
                    KPIList.SelectedIndex = 0;
                }
                else
                {
                    KPIList.TrySetSelectedValueByText(SelectedKPIName);
                }

                AddButton.Enabled = true;

                DashboardSuiteKPIWizardOptions options = new DashboardSuiteKPIWizardOptions(this, Request.Url.Query);
                options.ClientValueControl = NewKPIField.ID;
                options.IsNew = true;

                AddButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(options);

                EnableButtons();
            }

            Initialized = true;

            base.OnPreRender(e);
        }

        protected void OnKPIListSelectedIndexChanged(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(KPIList.SelectedValue))
            {
                SelectedKPIName = String.Empty;
            }

            if (KPIListSelectedIndexChanged != null)
            {
                KPIListSelectedIndexChanged(sender, e);
            }

            EnableButtons();
        }

        protected void OnAddButtonClick(object sender, EventArgs e)
        {
            // Uses the value posted in NewKPIField, the add dialog's client value control, to
            // reselect after rebinding.
            OnRefresh(NewKPIField.Value);
        }

        protected void OnEditButtonClick(object sender, EventArgs e)
        {
            // Rebinds to pick up changes made in the dialog and keeps the same KPI selected.
            OnRefresh(KPIList.SelectedValue);
        }

        protected void OnRemoveButtonClick(object sender, EventArgs e)
        {
            string selectedKPIId = KPIList.SelectedValue;

            if (!String.IsNullOrEmpty(selectedKPIId))
            {
                // After removal the selection moves to the previous item; removing the first item
                // makes index -1, so SelectedIndex is not assigned.
                int index = KPIList.SelectedIndex;
                Guid id;

                if (GuidUtil.TryParse(selectedKPIId, out id))
                {
                    KPIList.Items.RemoveAt(index);
                    index--;
                    Component.Kpis.Remove(GetDashboardSuiteKPI(selectedKPIId));

                    if (index >= 0)
                    {
                        KPIList.SelectedIndex = index;
                    }

                    OnRefresh(KPIList.SelectedValue);
                }
            }
        }

        /// <summary>
        /// Rebinds from the component and, when the value is found in the list, runs the
        /// selection-changed path so the buttons and listeners update.
        /// </summary>
        private void OnRefresh(string selectedValue)
        {
            BindKPIList();

            if (KPIList.TrySetSelectedValue(selectedValue))
            {
                OnKPIListSelectedIndexChanged(KPIList, EventArgs.Empty);
            }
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

        private void EnableButtons()
        {
            // Edit and Remove are enabled only when the selected value parses as a Guid matching a
            // KPI in the component.
            if (!String.IsNullOrEmpty(KPIList.SelectedValue) && GetDashboardSuiteKPI(KPIList.SelectedValue) != null)
            {
                RemoveButton.Enabled = true;
                EditButton.Enabled = true;

                // The edit dialog opens in edit mode and uses the list box as its client value
                // control.
                DashboardSuiteKPIWizardOptions options = new DashboardSuiteKPIWizardOptions(this, Request.Url.Query);

                options.ClientValueControl = KPIList.ID;
                options.IsNew = false;

                EditButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(options);
            }
            else
            {
                RemoveButton.Enabled = false;
                EditButton.Enabled = false;
            }
        }

        /// <summary>
        /// Returns null for text that is not a Guid, as well as for an Id with no matching KPI.
        /// </summary>
        private Kpi GetDashboardSuiteKPI(string id)
        {
            Guid kpiId;

            if (GuidUtil.TryParse(id, out kpiId))
            {
                return GetDashboardSuiteKPI(kpiId);
            }

            return null;
        }

        private Kpi GetDashboardSuiteKPI(Guid id)
        {
            return Component.Kpis.FirstOrDefault(k => k.Id == id);
        }

        private void BindKPIList()
        {
            // Items are sorted by name, and each item's Id is kept as text so that selected values
            // can be parsed back into Guids.
            var items = Component.Kpis
                        .OrderBy(o => o.Name)
                        .Select(s => new { Name = s.Name, Id = s.Id.ToString() })
                        .ToList();

            KPIList.DataSource = items;
            KPIList.DataBind();
        }

    }
}
