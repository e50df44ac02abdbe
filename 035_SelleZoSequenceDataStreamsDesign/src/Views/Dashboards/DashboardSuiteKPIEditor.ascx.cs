/*
 * Edits one KPI's name, minimum value and list of colored segments, keeping the KPI and a working
 * copy of its segments in ViewState across postbacks. Grid rows are rebound from that segment list
 * on every pre-render. Each handler that changes or checks segments first copies the posted grid
 * values back into the list by row index, so grid order and list order must match. SaveTo adds a
 * new KPI to the component when needed, then overwrites that KPI's name, minimum and segments from
 * the edited values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System.Drawing;

namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    public partial class DashboardSuiteKPIEditor : ComponentDesignerWizardView<DataStream>
    {
        WizardForm wizardForm;

        WizardTemplatedPage currentPage;

        protected WizardTemplatedPage CurrentPage
        {
            get { return currentPage ?? (currentPage = GetCurrentTemplatePage(this)); }
        }

        protected WizardForm WizardForm
        {
            get { return wizardForm ?? (wizardForm = GetWizardForm(this)); }
        }

        public bool IsNew
        {
            // Kept in ViewState because the hosting page sets it only on the first request.
            get { return ViewState.Get<bool>("IsNew"); }
            set { ViewState.Set("IsNew", value); }
        }

        List<KpiSegment> Segments
        {
            get
            {
                // Working copy taken from KPI.Segments on first access and then stored in
                // ViewState, so adds, deletes and edits build up across postbacks until SaveTo
                // copies them.
                List<KpiSegment> segments = ViewState.Get<List<KpiSegment>>("Segments");

                if (segments == null)
                {
                    segments = KPI.Segments.ToList();
                    ViewState.Set("Segments", segments);
                }

                return segments;
            }
        }

        public override WizardForm Wizard
        {
            get { return WizardForm; }
        }

        public Kpi KPI
        {
            get
            {
                Kpi kpi = ViewState.Get<Kpi>("KPI");

                // For a new KPI a fresh Kpi is created once and stored, so later requests and
                // SaveTo all work with the same stored instance.
                if (kpi == null && IsNew)
                {
                    kpi = new Kpi();
                    ViewState.Set("KPI", kpi);
                }

                return kpi;
            }
            set
            {
                ViewState.Set("KPI", value);
            }
        }

        public override void SaveTo(DataStream component)
        {
            if (!this.Page.IsValid)
            {
                return;
            }

            // Pulls the latest posted grid values into Segments before they are copied to the KPI.
            SaveSegmentsData();

            if (IsNew)
            {
                component.Kpis.Add(KPI);
            }

            // Looks the entry up in the component by Id, so the edits are applied to the entry the
            // component holds for this Id.
            Kpi kpi = component.Kpis[KPI.Id];

            kpi.Name = DashboardSuiteKPINameTextBox.Text;
            // The minimum is 0 when the numeric box is left empty.
            kpi.MinimumValue = 0;

            if (DashboardSuiteKPIMinimumValue.Value != null)
            kpi.MinimumValue = (double)(DashboardSuiteKPIMinimumValue.Value ?? 0);

            // Segments are replaced as a whole, so deleted rows disappear and the KPI takes the
            // grid's order.
            kpi.Segments.Clear();

             foreach (var segment in Segments)
            {
                kpi.Segments.Add(segment);
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            KPISegmentsGrid.DeleteCommand += OnKPISegmentsGridDeleteCommand;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Name and minimum are filled in only once, so later postbacks keep what the user
            // typed.
            if (!Initialized)
            {
                DashboardSuiteKPINameTextBox.Text = KPI.Name;
                DashboardSuiteKPIMinimumValue.Text = KPI.MinimumValue.ToString();

                Initialized = true;
            }

            // Rebinding on every request keeps the grid rows aligned with Segments after adds and
            // deletes.
            KPISegmentsGrid.DataSource = Segments;
            KPISegmentsGrid.DataBind();

            CurrentPage.Title = IsNew ? "New KPI" : "Edit KPI";
        }

        protected void OnKPISegmentsGridDataBound(object sender, GridItemEventArgs e)
        {
            //If not a data item, exit
            var item = e.Item as GridDataItem;
            if (item == null) return;

            // If no segment, exit.
            KpiSegment segment = (KpiSegment)e.Item.DataItem;
            if (segment == null) return;


            // Get Control refs
            var nameTextBox = item.FindControl<TextBox>("nameTextBox");
            var maxValueTextBox = item.FindControl<RadNumericTextBox>("maximumValueTextBox");
            var colorPicker = item.FindControl<RadColorPicker>("colorPicker");


            // Bind
            nameTextBox.Text = segment.Name;
            maxValueTextBox.Text = segment.MaximumValue.ToString();
            colorPicker.SelectedColor = segment.Color;
        }

        protected void OnAddSegmentLinkClick(object sender, EventArgs e)
        {
            // Saves the typed values first so they are not lost when the grid is rebound with the
            // new row.
            SaveSegmentsData();

            KpiSegment segment = new KpiSegment();

            // Highest N among names of the form "Segment N", ignoring case; for example "Segment
            // 2", "Segment 5" and "Base" give 5, so the new segment becomes "Segment 6", and with
            // no such names it becomes "Segment 1".
            int segmentCount = 0;

            foreach (KpiSegment seg in Segments)
            {
                int name;

                // Substring(8) skips the 8-character prefix "Segment " and leaves only the number
                // to parse.
                if (seg.Name.StartsWith("Segment ", StringComparison.OrdinalIgnoreCase)
                    && int.TryParse(seg.Name.Substring(8), out name))
                {
                    if (name > segmentCount)
                        segmentCount = name;
                }
            }

            segment.Name = "Segment " + (segmentCount + 1).ToString();
            segment.Color = ColorTranslator.FromHtml("#4e8aeb");
            Segments.Add(segment);
        }

        protected void OnKPISegmentsGridDeleteCommand(object sender, GridCommandEventArgs e)
        {
            SaveSegmentsData();

            // ItemIndex equals the position in Segments because the grid is bound from that list
            // in the same order.
            Segments.RemoveAt(e.Item.ItemIndex);
        }

        protected void OnValidateExistingDashboardSuiteKPIName(object source, ServerValidateEventArgs args)
        {
            // The name must not match, ignoring case, any KPI already in the component; when
            // editing, the KPI's own entry is skipped by Id so keeping its current name passes.
            args.IsValid = true;

            if (Component.Kpis.Count > 0)
            {
                if (IsNew)
                {
                    args.IsValid = !Component.Kpis.Any(k => (k.Name != null && k.Name.Equals(args.Value, StringComparison.OrdinalIgnoreCase)));
                }
                else
                {
                    args.IsValid = !Component.Kpis.Any(k => k.Id != KPI.Id && (k.Name != null && k.Name.Equals(args.Value, StringComparison.OrdinalIgnoreCase)));
                }
            }
        }

        protected void OnValidateMaximumValueRange(object source, ServerValidateEventArgs args)
        {
            double minValue;
            SaveSegmentsData();
            // An unparsable minimum leaves minValue at 0; every segment maximum must be strictly
            // above it, so a minimum of 10 with maxima 5 and 20 fails.
            double.TryParse(DashboardSuiteKPIMinimumValue.Text, out minValue);
            args.IsValid = Segments.All(s => s.MaximumValue > minValue);
        }

        protected void OnValidateMaximumValueUnique(object source, ServerValidateEventArgs args)
        {
            SaveSegmentsData();

            // Fails when any two segments share exactly the same maximum value.
            args.IsValid = Segments.GroupBy(s => s.MaximumValue)
                                   .Select(group => new { Key = group.Key, Count = group.Count() })
                                   .All(r => r.Count == 1);
        }

        protected void OnValidateSegmentNameUnique(object source, ServerValidateEventArgs args)
        {
            SaveSegmentsData();

            // Names are compared case-sensitively here, unlike the KPI name check, so "Low" and
            // "low" count as different.
            args.IsValid = Segments.GroupBy(s => s.Name)
                                   .Select(group => new { Key = group.Key, Count = group.Count() })
                                   .All(r => r.Count == 1);
        }

        private void SaveSegmentsData()
        {
            // Copies each row's posted name, maximum (0 when empty) and color into the Segments
            // entry at the same index.
            foreach (GridDataItem item in KPISegmentsGrid.Items)
            {
                var nameTextBox = item.FindControl<TextBox>("nameTextBox");
                var maxValueTextBox = item.FindControl<RadNumericTextBox>("maximumValueTextBox");
                var colorPicker = item.FindControl<RadColorPicker>("colorPicker");
                int itemIndex = item.ItemIndex;

                Segments[itemIndex].Name = nameTextBox.Text;
                Segments[itemIndex].MaximumValue = (double)(maxValueTextBox.Value ?? 0);
                Segments[itemIndex].Color = colorPicker.SelectedColor;
            }
        }

        /// <summary>
        /// Walks up the parent chain to the nearest enclosing WizardForm and returns null when it
        /// reaches the root without finding one.
        /// </summary>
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

        /// <summary>
        /// Walks up the parents to the nearest WizardTemplatedPage; CurrentPage uses it to set the
        /// page title.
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
    }
}
