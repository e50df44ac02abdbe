/*
 * Edits a Visual web part that shows a report. Text boxes hold the server URL, report path, title,
 * width and height; a checkbox toggles the pager; and a drop-down picks which DimensionsPanel on
 * the page supplies a filter event. The drop-down is filled from the DimensionsPanel controls that
 * Utility.GetAllControlsOfType returns for the page, each valued by its FilterClientEventName,
 * with a blank first entry. SyncChanges copies the web part's values into these controls and
 * ApplyChanges copies them back; width and height stay as free text.
 */
namespace SelleZo.Sequence.Flowtime.SharePoint.Editors
{
    using SelleZo.Sequence.Flowtime.Controls;
    using System;
    using System.Linq;
    using System.Web.ClientServices;
    using System.Web.UI.WebControls;

    public class VisualEditor : Editor
    {
        private TextBox serverUrlTextBox;

        private TextBox reportPathTextBox;

        private TextBox titleTextBox;

        private TextBox reportWidthTextBox;

        private TextBox reportHeightTextBox;

        private CheckBox showPagerChk;

        private DropDownList dimensionsFropDownList;

        protected string ServerUrl
        {
            get
            {
                EnsureChildControls();

                return serverUrlTextBox.Text;
            }
            set
            {
                EnsureChildControls();

                serverUrlTextBox.Text = value;
            }
        }

        protected string ReportPath
        {
            get
            {
                EnsureChildControls();

                return reportPathTextBox.Text;
            }
            set
            {
                EnsureChildControls();

                reportPathTextBox.Text = value;
            }
        }

        protected string Title
        {
            get
            {
                EnsureChildControls();

                return titleTextBox.Text;
            }
            set
            {
                EnsureChildControls();

                titleTextBox.Text = value;
            }
        }

        protected string ReportWidth
        {
            get
            {
                EnsureChildControls();

                return reportWidthTextBox.Text;
            }
            set
            {
                EnsureChildControls();

                reportWidthTextBox.Text = value;
            }
        }

        protected string ReportHeight
        {
            get
            {
                EnsureChildControls();

                return reportHeightTextBox.Text;
            }
            set
            {
                EnsureChildControls();

                reportHeightTextBox.Text = value;
            }
        }

        protected bool ShowPager
        {
            get
            {
                EnsureChildControls();

                return showPagerChk.Checked;
            }
            set
            {
                EnsureChildControls();

                showPagerChk.Checked = value;
            }
        }

        /// <summary>
        /// The getter returns the selected item's value, which is empty for the blank entry. The
        /// setter looks the value up instead of assigning SelectedValue, so a stored event name
        /// with no matching panel leaves the current selection as it is instead of throwing.
        /// </summary>
        protected string DimensionsFilterEvent
        {
            get
            {
                EnsureChildControls();

                return dimensionsFropDownList.SelectedValue;
            }

            set
            {
                EnsureChildControls();
                var items = dimensionsFropDownList.Items.FindByValue(value);

                if(items != null)
                {
                    // ClearSelection must run before the found item is marked, because a
                    // DropDownList with more than one selected item throws when rendered.
                    dimensionsFropDownList.ClearSelection();
                    items.Selected = true;
                }
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            CreateTextEditorPart("serverUrl", RsManager.GetString("ServerUrl"), out serverUrlTextBox);
            CreateTextEditorPart("reportPath", RsManager.GetString("ReportPath"), out reportPathTextBox);
            CreateTextEditorPart("title", RsManager.GetString("Title"), out titleTextBox);
            CreateTextEditorPart("reportWidth", RsManager.GetString("ReportWidth"), out reportWidthTextBox);
            CreateTextEditorPart("reportHeight", RsManager.GetString("ReportHeight"), out reportHeightTextBox);
            CreateBooleanEditorPart("showPager", RsManager.GetString("ShowPager"), out showPagerChk);

            CreateDropDownListEditorPart("dimensions", RsManager.GetString("Dimensions"), true, out dimensionsFropDownList);

            var list = Utility.GetAllControlsOfType<DimensionsPanel>(this.Page);
            var index = 0;

            // Numbering starts only when the page has more than one panel. With three panels the
            // items read DimensionsPanel [1], DimensionsPanel [2] and DimensionsPanel [3], while a
            // single panel is labelled just DimensionsPanel.
            if(list.Count() > 1)
            {
                index = 1;
            }

            foreach (var item in list)
            {
                // index++ yields the current number and then advances it, so each panel gets the
                // next number. When index stays 0, the conditional adds nothing to the label.
                dimensionsFropDownList.Items.Add(new ListItem(string.Format("DimensionsPanel{0}", index > 0 ? " [" + index++ + "] " : ""), item.FilterClientEventName));
            }

            // Inserted after the loop at index 0, so the empty entry comes first; selecting it
            // makes DimensionsFilterEvent return an empty string.
            dimensionsFropDownList.Items.Insert(0, new ListItem(string.Empty, string.Empty));
        }

        /// <summary>
        /// No base call is made. The method returns false and writes nothing when WebPartToEdit is
        /// not a Visual.
        /// </summary>
        public override bool ApplyChanges()
        {
            Visual visual = WebPartToEdit as Visual;

            if (visual != null)
            {
                visual.ReportServerUrl = ServerUrl;
                visual.ReportPath = ReportPath;
                visual.TitleReport = Title;
                visual.ReportWidth = ReportWidth;
                visual.ReportHeight = ReportHeight;
                visual.ShowPager = ShowPager;
                visual.DimensionsFilterEvent = DimensionsFilterEvent;

                return true;
            }

            return false;
        }

        public override void SyncChanges()
        {
            Visual visual = WebPartToEdit as Visual;

            if (visual != null)
            {
                ServerUrl = visual.ReportServerUrl;
                ReportPath = visual.ReportPath;
                Title = visual.TitleReport;
                ReportWidth = visual.ReportWidth;
                ReportHeight = visual.ReportHeight;
                ShowPager = visual.ShowPager;
                DimensionsFilterEvent = visual.DimensionsFilterEvent;
            }
        }
    }
}
