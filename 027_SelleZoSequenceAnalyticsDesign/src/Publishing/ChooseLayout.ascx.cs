/*
 * Lets a user pick a layout template, a page name, a dimensions location and an ordered set of a
 * dashboard's visuals, and exposes those choices as internal properties that DashboardPublish
 * reads when publishing. The workflow space and dashboard are resolved lazily from the
 * workflowSpaceId and dashboardId query values and cached in fields. On the first full request
 * OnPreRender binds the template list and fills the available-visuals list. After that the two
 * list boxes act as a swap box, and the add, remove and move handlers keep their items, selection
 * and button states consistent. The chosen template is tracked by a hidden field holding its row
 * index in lvTemplates. Each row stores its template id and zone count, and the zone count caps
 * how many visuals can be selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Services;
using System.IO;
using SelleZo.Sequence.Analytics.Publishing;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Analytics.Design.Publishing.PublishOptions;
using System.Text;

namespace SelleZo.Sequence.Analytics.Design.Publishing {

    public partial class ChooseLayout : SequenceUserControl {

        /// <summary>
        /// Cached per control instance, so a successful lookup runs once per request; a null result
        /// is looked up again on the next read.
        /// </summary>
        private WorkflowSpace workflowSpace;
        private Dashboard dashboard;

        #region Internal Properties

        internal WorkflowSpace WorkflowSpace {
            get {
                if (workflowSpace == null) {
                    // The query string must carry a GUID here, because new Guid throws on a
                    // missing or malformed value; an empty GUID leaves the field null.
                    var workflowSpaceId = new Guid(Page.Request["workflowSpaceId"]);
                    if (workflowSpaceId != Guid.Empty) {
                        var service = GetService<SelleZo.Sequence.Runtime.IWorkflowDefinitionService>();
                        workflowSpace = service.GetWorkflowSpace(workflowSpaceId);
                    }
                }
                return workflowSpace;
            }
        }

        internal Dashboard Dashboard {
            get {
                if (dashboard == null) {
                    var dashboardId = new Guid(Page.Request["dashboardId"]);

                    // Takes the first dashboard extension of the workflow space and looks the
                    // dashboard up by id; an id with no match leaves the field null, while
                    // LoadVisuals and SelectedVisuals need a dashboard to be found.
                    if (dashboardId != Guid.Empty && WorkflowSpace != null) {
                        var extension = WorkflowSpace.Extensions
                            .OfType<WorkflowSpaceDashboardExtension>()
                            .FirstOrDefault();

                        dashboard = extension.Dashboards.FirstOrDefault(rm => rm.Id == dashboardId);
                    }
                }
                return dashboard;
            }
        }

        internal Guid SelectedTemplate {
            get {
                // EnsureChildControls makes sure the list view and hidden field exist even when
                // this is read from outside the control, as DashboardPublish does from its click
                // handler.
                EnsureChildControls();
                var selectedTemplateId = Guid.Empty;
                var selectedIndex = -1;
                // Maps the row index that the page stored in hfSelectedTemplateIndex back to the
                // templateId attribute written in lvTemplates_ItemDataBound. Example: with three
                // rows, "1" reads the second row's id, while "-1", "" or "5" return Guid.Empty.
                if (int.TryParse(this.hfSelectedTemplateIndex.Value, out selectedIndex)) {
                    if (selectedIndex >= 0 && selectedIndex < this.lvTemplates.Items.Count) {
                        var item = this.lvTemplates.Items[selectedIndex];
                        var tdTemplateWrapper = ((HtmlTableCell)item.FindControl("tdTemplateWrapper"));
                        GuidUtil.TryParse(tdTemplateWrapper.Attributes["templateId"], out selectedTemplateId);
                    }
                }
                return selectedTemplateId;
            }
        }

        internal List<Visual> SelectedVisuals {
            get {
                EnsureChildControls();
                // extract the values from the listbox
                var visualIds = this.lstSelectedVisuals.Items.OfType<ListItem>().Select(i => i.Value).ToList();
                // Keeps the order of lstSelectedVisuals, which the move buttons control. Values
                // are compared in the "N" format (32 hex digits, no hyphens) that LoadVisuals
                // writes, and values with no matching visual are dropped.
                var visuals = new List<Visual>();
                foreach (var visualId in visualIds) {
                    // find the visual object in the fashboard by id
                    var visual = this.Dashboard.Visuals.FirstOrDefault(c => c.Id.ToString("N") == visualId);
                    if (visual != null) {
                        visuals.Add(visual);
                    }
                }
                return visuals;
            }
        }

        internal string DimensionsLocation {
            get {
                EnsureChildControls();
                // The value of the chosen dropdown item, passed unchanged to Publish.PublishPage.
                return this.cmbDimensionLocation.SelectedValue;
            }
        }

        internal string PageName {
            get {
                EnsureChildControls();
                return txtName.Text;
            }
        }

        internal bool OverwriteExistingPage {
            get {
                EnsureChildControls();
                return this.chkOverwrite.Checked;
            }
        }
        #endregion

        #region Private methods

        private void LoadTemplates() {
            // load all template builders (the service should always exist)
            this.lvTemplates.DataSource = LayoutTemplateBuilderManager.Instance.GetLayoutTemplateBuilders().Where(tb => tb.Id != Guid.Empty);
            this.lvTemplates.DataBind();
        }

        private void LoadVisuals() {
            // load all visuals of the dashboard
            this.lstAvailableVisuals.Items.Clear();
            // Sorted by name, the same order that ibtnDelete_Click restores when it re-sorts
            // returned visuals by text; each value is the visual id in "N" format, which
            // SelectedVisuals matches against.
            foreach (var visual in this.Dashboard.Visuals.OrderBy(rm => rm.Name)) {
                ListItem item = new ListItem(visual.Name, visual.Id.ToString("N"));
                this.lstAvailableVisuals.Items.Add(item);
            }
        }

        /// <summary>
        /// Runs once per row during the DataBind in LoadTemplates and stores what the control needs
        /// later: the name and icon for display, the description icon and text in hidden fields,
        /// the zone count that ibtnAdd_Click and ibtnDelete_Click parse with int.Parse, and the
        /// templateId attribute that SelectedTemplate reads.
        /// </summary>
        protected void lvTemplates_ItemDataBound(object sender, ListViewItemEventArgs e) {
            // Only data rows carry a LayoutTemplateBuilder to cast; other item types are skipped.
            if (e.Item.ItemType == ListViewItemType.DataItem) {
                var item = (ListViewDataItem)e.Item;
                var layoutTemplate = (LayoutTemplateBuilder)item.DataItem;
                // set the name of the template
                var lblTemplateName = item.FindControl<Label>("lblTemplateName");
                lblTemplateName.Text = layoutTemplate.DisplayName;
                var imgTemplateIcon = item.FindControl<Image>("imgTemplateIcon");
                imgTemplateIcon.ImageUrl = this.ResolveUrl(layoutTemplate.LargeIconPath);
                var hfDescriptionIconPath = item.FindControl<HiddenField>("hfDescriptionIconPath");
                hfDescriptionIconPath.Value = this.ResolveUrl(layoutTemplate.DescriptionIconPath);
                var hfDescriptionText = item.FindControl<HiddenField>("hfDescriptionText");
                hfDescriptionText.Value = layoutTemplate.Description;
                var hfNumberOfZones = item.FindControl<HiddenField>("hfNumberOfZones");
                hfNumberOfZones.Value = layoutTemplate.Zones.ToString();
                var tdTemplateWrapper = ((HtmlTableCell)item.FindControl("tdTemplateWrapper"));
                tdTemplateWrapper.Attributes["templateId"] = layoutTemplate.Id.ToString();
                // Example: display name "Grid" with description "Four zones" gives a title of
                // "Grid", two line breaks, then "Four zones"; an empty description leaves just the
                // name.
                var toolTipText = layoutTemplate.DisplayName;
                if (!string.IsNullOrEmpty(layoutTemplate.Description))
                {
                    toolTipText += "\n\n" + layoutTemplate.Description;
                }
                tdTemplateWrapper.Attributes["title"] = toolTipText;
            }
        }

        #endregion

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);
            // Binding happens only on the first full request, because on postbacks and partial
            // updates the list view rows and list box items come back from view state, and
            // rebinding would reset the user's choices. The page must host a ScriptManager, since
            // the result of GetCurrent is dereferenced.
            if (!IsPostBack && !this.Page.IsAsync && !ScriptManager.GetCurrent(this.Page).IsInAsyncPostBack) {
                LoadTemplates();
                LoadVisuals();
            }

            // Declares a client-side array named invalidChars holding the character code of every
            // invalid file-name character, followed by the code of ';'. Example: if the invalid
            // set were only '<' and '>', the values would be 60, 62, 59. Appending ';' last also
            // ends the list without a trailing separator.
            var invalidChars = Path.GetInvalidFileNameChars();
            var sb = new StringBuilder();
            foreach (var invalidChar in invalidChars) {
                sb.AppendFormat("{0}, ", (int)invalidChar);
            }
            sb.AppendFormat("{0}", (int)(';')); // added ';' character
            ScriptManager.RegisterArrayDeclaration(this, "invalidChars", sb.ToString());

            // These registrations run on every request, including partial postbacks, unlike the
            // data binding above.
            this.RegisterControlOnClient(this.hfSelectedTemplate);
            this.RegisterControlOnClient(this.hfSelectedGeneration);
            this.RegisterControlOnClient(this.hfSelectedTemplateIndex);
            this.RegisterControlOnClient(this.lstAvailableVisuals);
            this.RegisterControlOnClient(this.lstSelectedVisuals);
            this.RegisterControlOnClient(this.ibtnAdd);
            this.RegisterControlOnClient(this.ibtnDelete);
            this.RegisterControlOnClient(this.ibtnMoveUp);
            this.RegisterControlOnClient(this.ibtnMoveDown);
        }

        /// <summary>
        /// Rewrites the literal's style block on each render so the background image URL for a
        /// selected template is resolved against the current application path; this must happen
        /// before base.Render writes the children.
        /// </summary>
        protected override void Render(HtmlTextWriter writer) {
            this.templateWrapperSelectedCss.Text = @"
<style type=""text/css"">
    .templateWrapperSelected
    {
        background-image: url('" + ResolveUrl("~/Web/UI/Analytics/Resources/Images/layoutTemplate_over.png") + @"');
    }
</style>
";
            base.Render(writer);
        }

        #region Event Handlers

        protected void ibtnAdd_Click(object sender, ImageClickEventArgs e) {
            // Acts only when a template row and an available visual are selected. The hidden index
            // must be an integer inside lvTemplates.Items, or int.Parse or the indexer throws.
            if (!String.IsNullOrEmpty(this.hfSelectedTemplateIndex.Value)
                && this.hfSelectedTemplateIndex.Value != "-1"
                && this.lstAvailableVisuals.SelectedIndex != -1) {
                // get all that we need
                int selectedTemplateIndex = int.Parse(this.hfSelectedTemplateIndex.Value);
                var selectedTemplateItem = this.lvTemplates.Items[selectedTemplateIndex];
                var selectedVisualItem = this.lstAvailableVisuals.SelectedItem;
                var selectedIndex = this.lstAvailableVisuals.SelectedIndex;
                var numberOfItems = this.lstAvailableVisuals.Items.Count;
                var numberOfSelectedItems = this.lstSelectedVisuals.Items.Count;
                var visualId = selectedVisualItem.Value;
                var visualName = selectedVisualItem.Text;
                // The template's zone count caps the selected list: a visual moves across only
                // while fewer visuals are selected than the template has zones. Example: with 3
                // zones and 3 visuals selected, the click does nothing.
                var numberOfZonesFromTemplate = int.Parse(
                    ((HiddenField)selectedTemplateItem.FindControl("hfNumberOfZones")).Value);
                // add to the right list
                if (numberOfZonesFromTemplate > numberOfSelectedItems) {
                    // remove from the visual list
                    this.lstAvailableVisuals.Items.Remove(selectedVisualItem);
                    // add to the selected list
                    this.lstSelectedVisuals.Items.Add(new ListItem(visualName, visualId));

                    // in the first time we should no have any selected items
                    // so no need to check
                    if (selectedIndex < (numberOfItems - 1)) {
                        // Selection stays at the same position, which now shows the next visual;
                        // when the last item was moved, it falls back one. Example: with 4 items
                        // and index 3 chosen, index 2 is selected; with 1 item, nothing is left to
                        // select.
                        this.lstAvailableVisuals.SelectedIndex = selectedIndex;
                    } else if ((numberOfItems - 1) > 0) {
                        this.lstAvailableVisuals.SelectedIndex = selectedIndex - 1;
                    }
                    // The count taken before the add is the index of the appended item, so the new
                    // visual becomes the selection.
                    this.lstSelectedVisuals.SelectedIndex = numberOfSelectedItems;

                    // better to leave this here because is easier
                    this.EnableDisableDeleteButton(true);
                    // The new item is last, so it can move up when another item is above it, but
                    // it can never move down.
                    this.EnableDisableMoveUpButton(this.lstSelectedVisuals.Items.Count > 1);
                    this.EnableDisableMoveDownButton(false);
                    // Example: with 3 zones and 1 visual selected before the click, 3 > 2 keeps
                    // Add enabled; with 2 selected before the click, 3 > 3 is false and Add is
                    // disabled.
                    this.EnableDisableAddButton(numberOfZonesFromTemplate > (numberOfSelectedItems + 1));
                }
            }
        }

        protected void ibtnMoveUp_Click(object sender, ImageClickEventArgs e) {
            if (!String.IsNullOrEmpty(this.hfSelectedTemplateIndex.Value)
                && this.hfSelectedTemplateIndex.Value != "-1"
                && this.lstSelectedVisuals.SelectedIndex != -1) {
                // get all that we need
                var selectedVisualItem = this.lstSelectedVisuals.SelectedItem;
                // Moves the selected item up one slot by removing it and inserting it again.
                // Example: [A, B, C] with B at index 1 becomes [B, A, C] with index 0 selected,
                // after which Up is disabled and Down enabled.
                var selectedVisualIndex = this.lstSelectedVisuals.SelectedIndex;
                var numberOfSelectedVisual = this.lstSelectedVisuals.Items.Count;

                // remove from the visual list
                if (selectedVisualIndex > 0) {
                    this.lstSelectedVisuals.Items.Remove(selectedVisualItem);
                    this.lstSelectedVisuals.Items.Insert(selectedVisualIndex - 1, selectedVisualItem);
                    this.lstSelectedVisuals.SelectedIndex = selectedVisualIndex - 1;
                    selectedVisualIndex = this.lstSelectedVisuals.SelectedIndex;
                }
                // no need to make the index checks
                this.EnableDisableMoveUpButton(numberOfSelectedVisual > 1 && selectedVisualIndex > 0);
                this.EnableDisableMoveDownButton(numberOfSelectedVisual > 1 && selectedVisualIndex < (numberOfSelectedVisual - 1));
            }
        }

        protected void ibtnMoveDown_Click(object sender, ImageClickEventArgs e) {
            if (!String.IsNullOrEmpty(this.hfSelectedTemplateIndex.Value)
                && this.hfSelectedTemplateIndex.Value != "-1"
                && this.lstSelectedVisuals.SelectedIndex != -1) {
                // get all that we need
                var selectedVisualItem = this.lstSelectedVisuals.SelectedItem;
                // Example: [A, B, C] with A at index 0 becomes [B, A, C] with index 1 selected, so
                // Up and Down both stay enabled; the last item is left where it is.
                var selectedVisualIndex = this.lstSelectedVisuals.SelectedIndex;
                var numberOfSelectedVisual = this.lstSelectedVisuals.Items.Count;

                // remove from the visual list
                if (selectedVisualIndex < (this.lstSelectedVisuals.Items.Count - 1)) {
                    this.lstSelectedVisuals.Items.Remove(selectedVisualItem);
                    this.lstSelectedVisuals.Items.Insert(selectedVisualIndex + 1, selectedVisualItem);
                    this.lstSelectedVisuals.SelectedIndex = selectedVisualIndex + 1;
                    selectedVisualIndex = this.lstSelectedVisuals.SelectedIndex;
                }
                // no need to make the index checks
                this.EnableDisableMoveUpButton(numberOfSelectedVisual > 1 && selectedVisualIndex > 0);
                this.EnableDisableMoveDownButton(numberOfSelectedVisual > 1 && selectedVisualIndex < (numberOfSelectedVisual - 1));
            }
        }

        protected void ibtnDelete_Click(object sender, ImageClickEventArgs e) {
            if (!String.IsNullOrEmpty(this.hfSelectedTemplateIndex.Value)
                && this.hfSelectedTemplateIndex.Value != "-1"
                && this.lstSelectedVisuals.SelectedIndex != -1) {
                // get all that we need
                int selectedTemplateIndex = int.Parse(this.hfSelectedTemplateIndex.Value);
                // As in ibtnAdd_Click, the hidden index must name an existing row, and that row's
                // zone count decides whether Add is enabled again.
                var selectedTemplateItem = this.lvTemplates.Items[selectedTemplateIndex];
                var selectedVisualItem = this.lstSelectedVisuals.SelectedItem;
                var selectedIndex = this.lstSelectedVisuals.SelectedIndex;
                var numberOfItems = this.lstAvailableVisuals.Items.Count;
                var numberOfSelectedItems = this.lstSelectedVisuals.Items.Count;
                var visualId = selectedVisualItem.Value;
                var visualName = selectedVisualItem.Text;
                var numberOfZonesFromTemplate = int.Parse(
                    ((HiddenField)selectedTemplateItem.FindControl("hfNumberOfZones")).Value);
                // create a sorted global lst with all the elements
                // and add the selected one
                var allVisuals = new List<KeyValuePair<string, string>>();
                // Returns the removed visual to the available list and rebuilds that list in order
                // of display text, the same name order that LoadVisuals uses.
                foreach (ListItem item in this.lstAvailableVisuals.Items) {
                    allVisuals.Add(new KeyValuePair<string, string>(item.Text, item.Value));
                }
                allVisuals.Add(new KeyValuePair<string, string>(visualName, visualId));

                // remove from the selected list
                this.lstSelectedVisuals.Items.Remove(selectedVisualItem);

                // Re-add all
                this.lstAvailableVisuals.Items.Clear();
                foreach (var kv in allVisuals.OrderBy(p => p.Key)) {
                    this.lstAvailableVisuals.Items.Add(new ListItem(kv.Key, kv.Value));
                }

                // numberOfSelectedItems is the count before removal. Example: deleting index 2 of
                // 3 selects index 1; deleting index 0 of 3 keeps index 0, which is now the next
                // visual; deleting the only item leaves no selection.
                if (selectedIndex < (numberOfSelectedItems - 1)) {
                    this.lstSelectedVisuals.SelectedIndex = selectedIndex;
                } else if ((numberOfSelectedItems - 1) > 0) {
                    this.lstSelectedVisuals.SelectedIndex = selectedIndex - 1;
                }

                // The returned visual becomes the selection in the available list, so it can be
                // added back straight away.
                this.lstAvailableVisuals.SelectedValue = visualId;

                this.EnableDisableDeleteButton(selectedIndex != -1);
                // Button states use the remaining count, numberOfSelectedItems - 1, and the old
                // index. Example: with 3 zones and 3 selected before the click, 2 remain, and 3 >
                // 2 enables Add again.
                this.EnableDisableMoveUpButton((numberOfSelectedItems - 1) > 1 && selectedIndex > 0);
                this.EnableDisableMoveDownButton((numberOfSelectedItems - 1) > 1 && selectedIndex < (numberOfSelectedItems - 2));
                this.EnableDisableAddButton(numberOfZonesFromTemplate > (numberOfSelectedItems - 1));
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Each of these helpers pairs the button's Enabled state with its normal or "Disabled"
        /// image, so the state and the picture always match.
        /// </summary>
        private void EnableDisableAddButton(bool enabled) {
            this.ibtnAdd.Enabled = enabled;
            if (enabled) {
                this.ibtnAdd.ImageUrl = "~/Web/UI/UXStudio/Resources/Images/Wizards/moveRight.gif";
            } else {
                this.ibtnAdd.ImageUrl = "~/Web/UI/UXStudio/Resources/Images/Wizards/moveRightDisabled.gif";
            }
        }

        private void EnableDisableDeleteButton(bool enabled) {
            this.ibtnDelete.Enabled = enabled;
            if (enabled) {
                this.ibtnDelete.ImageUrl = "~/Web/UI/UXStudio/Resources/Images/Wizards/remove.gif";
            } else {
                this.ibtnDelete.ImageUrl = "~/Web/UI/UXStudio/Resources/Images/Wizards/removeDisabled.gif";
            }
        }

        private void EnableDisableMoveUpButton(bool enabled) {
            this.ibtnMoveUp.Enabled = enabled;
            if (enabled) {
                this.ibtnMoveUp.ImageUrl = "~/Web/UI/UXStudio/Resources/Images/Wizards/moveUp.gif";
            } else {
                this.ibtnMoveUp.ImageUrl = "~/Web/UI/UXStudio/Resources/Images/Wizards/moveUpDisabled.gif";
            }
        }

        private void EnableDisableMoveDownButton(bool enabled) {
            this.ibtnMoveDown.Enabled = enabled;
            if (enabled) {
                this.ibtnMoveDown.ImageUrl = "~/Web/UI/UXStudio/Resources/Images/Wizards/moveDown.gif";
            } else {
                this.ibtnMoveDown.ImageUrl = "~/Web/UI/UXStudio/Resources/Images/Wizards/moveDownDisabled.gif";
            }
        }

        private void EnableDisableAvailableVisualsListBox(bool enabled) {
            this.lstAvailableVisuals.Enabled = enabled;
        }

        private void EnableDisableSelectedVisualsListBox(bool enabled) {
            this.lstSelectedVisuals.Enabled = enabled;
        }

        protected void btnClearVisualsSelection_Click(object sender, EventArgs e) {
            // Resets the swap box: LoadVisuals refills the available list with every dashboard
            // visual in name order, and the selected list is then emptied.
            this.LoadVisuals();
            // clear all the visuals from the visuals"swap box"
            this.lstSelectedVisuals.Items.Clear();
        }

        //validacion de los vissuals seleccionados
        protected void cvSelectedVisuals_ServerValidate(object source, ServerValidateEventArgs args) {
            // Valid only when at least one visual has been moved into the selected list.
            args.IsValid = this.lstSelectedVisuals.Items.Count != 0;
        }

        protected void cvSelectedTemplateIndex_ServerValidate(object source, ServerValidateEventArgs args) {
            // Valid when the hidden value is not "-1" and parses as an integer; the range is not
            // checked here. Example: "" and "abc" fail, "2" passes.
            var index = -1;
            args.IsValid = this.hfSelectedTemplateIndex.Value != "-1" && int.TryParse(this.hfSelectedTemplateIndex.Value, out index);
        }

        protected void cvName_ServerValidate(object source, ServerValidateEventArgs args) {
            // Combines the platform's invalid file-name characters with extra characters rejected
            // in page names; the first match ends the check as invalid.
            var invalidChars = Path.GetInvalidFileNameChars().ToList();
            invalidChars.AddRange(new[] { '#', '%', '&', '*', '&', '\\', '/', '<', '>' });

            args.IsValid = true;

            foreach (var invalidChar in invalidChars) {
                if (args.Value.Contains(invalidChar)) {
                    args.IsValid = false;
                    return;
                }
            }

            // ';' is rejected separately, matching the extra code that OnPreRender appends to the
            // client-side invalidChars array.
            if (args.Value.Contains(';')) {
                args.IsValid = false;
            }
        }
        #endregion
    }
}
