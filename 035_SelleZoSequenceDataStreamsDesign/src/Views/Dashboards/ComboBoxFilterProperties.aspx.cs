/*
 * Edits the options of a combo-box dashboard filter, whose entries come either from a visual's
 * query members (Visual mode) or from a hand-typed list of text/value choices (Predefined mode).
 * The mode, the choice list and the selected row live in ViewState, so each postback works on the
 * same state. The edited entries reach the adapter only through UpdateProperties, which this view
 * registers with the hosting editor page in OnLoad. Every grid command first calls
 * SaveChoicesGrid, then changes Choices and SelectedChoice. OnPreRender then rebinds the grid from
 * that state.
 */
namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    using SelleZo.Rad.Web.UI;
    using SelleZo.Sequence.DataStreams.Design.Views.SimpleList;
    using SelleZo.Sequence.Design;
    using SelleZo.Sequence.Design.Utils;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Extensions;
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Services;
    using SelleZo.Sequence.Web.Utility;
    using System;
    using System.Collections.Generic;
    using System.Dynamic;
    using System.Linq;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public partial class ComboBoxFilterProperties : ComponentDesignerWizardView<DataStream>, IFilterPropertiesOptionEditor
    {
        /// <summary>
        /// Cached result of the walk up the parent chain; stays null until Wizard is first read.
        /// </summary>
        private WizardForm wizardForm;
        private const string choiceName = "Choice";
        private SelleZo.Sequence.Data.Modeling.IEntityModelWorkspace Workspace
        {
            get { return (SelleZo.Sequence.Data.Modeling.IEntityModelWorkspace)this.Host.GetService(typeof(SelleZo.Sequence.Data.Modeling.IEntityModelWorkspace)); }
        }

        public override WizardForm Wizard
        {
            get
            {
                if (this.wizardForm == null)
                {
                    // Found by walking up the control tree, so it is null when no ancestor is a
                    // WizardForm.
                    this.wizardForm = this.GetWizardForm(this);
                }

                return this.wizardForm;
            }
        }

        private IFilterPropertiesEditor Editor
        {
            // The hosting page must implement IFilterPropertiesEditor, or this cast throws.
            get { return (IFilterPropertiesEditor)this.Page; }
        }

        private int SelectedChoice
        {
            // Row index to mark as selected when the grid is next bound; -1 means no row.
            get { return ViewState.Get("SelectedChoice", -1); }
            set { ViewState.Set("SelectedChoice", value); }
        }


        private DataStream DataStream
        {
            get
            { return this.Host.RootComponent as DataStream; }
        }

        private ComboDashboardFilterPropertiesAdapter ComboAdapter
        {
            get
            {                
                return (ComboDashboardFilterPropertiesAdapter)Editor.FilterProperty.PropertiesAdapter;
            }
        }

        private ComboDashboardFilterPropertiesAdapter.DataSourceType DataSourceType
        {
            get 
            {
                // On first read, the adapter's stored mode is parsed and cached, and later reads
                // and writes use only ViewState; a failed parse stores the enum's default value.
                if (ViewState["DataSourceType"] == null)
                {
                    Enum.TryParse(ComboAdapter.Properties[ComboAdapter.ComboDataSourceTypeKey].ToString(), out ComboDashboardFilterPropertiesAdapter.DataSourceType typeValue);
                    ViewState["DataSourceType"] = typeValue;
                }
                return ViewState.Get("DataSourceType", ComboDashboardFilterPropertiesAdapter.DataSourceType.Visual);
            }
            set 
            { 
                ViewState.Set("DataSourceType", value); 
            }
        }

        private List<ComboBoxDashboardFilterItem> Choices
        {
            get 
            {
                // Loaded from the adapter only once. Later postbacks change this ViewState list in
                // place, and the adapter gets it back in UpdateProperties. In Visual mode the list
                // starts empty.
                if (ViewState["Choices"] == null)
                {
                    var choicesTemp = new List<ComboBoxDashboardFilterItem>();
                    if (DataSourceType == ComboDashboardFilterPropertiesAdapter.DataSourceType.Predefined)
                    {
                        if (ComboAdapter.Properties.Contains(ComboAdapter.ComboItemsKey))
                        {
                            var items = ComboAdapter.Properties[ComboAdapter.ComboItemsKey] as IEnumerable<ComboBoxDashboardFilterItem>;
                            choicesTemp.AddRange(items.ToList());
                        }
                    }
                    ViewState["Choices"] = choicesTemp;
                }
                return ViewState.Get<List<ComboBoxDashboardFilterItem>>("Choices"); 
            }
        }

        /// <summary>
        /// Gets the Visual Studio 2008 generated or custom wizard.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns>Returns the Wizard form.</returns>
        private WizardForm GetWizardForm(Control control)
        {
            // Recurses through Parent until a WizardForm is met; reaching the root returns null.
            if (control is WizardForm)
            {
                return control as WizardForm;
            }

            if (control.Parent == null)
            {
                return null;
            }

            return this.GetWizardForm(control.Parent);
        }


        void IFilterPropertiesOptionEditor.UpdateProperties()
        {
            // Only the settings of the current mode are written; the other mode's keys keep
            // whatever the adapter already held.
            ComboAdapter.Properties[ComboAdapter.ComboDataSourceTypeKey] = this.DataSourceType;
            if (DataSourceType == ComboDashboardFilterPropertiesAdapter.DataSourceType.Visual)
            {
                ComboAdapter.Properties[ComboAdapter.ComboVisualIdKey] = this.VisualsDropDownList.SelectedValue;
                ComboAdapter.Properties[ComboAdapter.ComboDataSourceTextFieldKey] = this.DataTextDropDownList.SelectedValue;
                ComboAdapter.Properties[ComboAdapter.ComboDataSourceValueFieldKey] = this.DataValueDropDownList.SelectedValue;
            }
            else if (DataSourceType == ComboDashboardFilterPropertiesAdapter.DataSourceType.Predefined)
            {
                // Grid edits must be copied into Choices first, or text typed since the last
                // postback would not be saved.
                this.SaveChoicesGrid();
                
                ComboAdapter.Properties[ComboAdapter.ComboItemsKey] = this.Choices;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The visual list and its saved selections are bound only on the first request; after
            // that the drop-downs keep their state across postbacks.
            if (!IsPostBack)
            {
                //Keep selected panel visible
                this.ChangeVisibilityPanels();

                // Visual adapter
                this.VisualsDropDownList.DataSource = DataStream.Visuals.OrderBy((Visual v) => v.Name).Where((Visual v) => this.GetIsPersistedQueryAggregated(v) == false);
                this.VisualsDropDownList.DataBind();

                if (DataSourceType == ComboDashboardFilterPropertiesAdapter.DataSourceType.Visual)
                {
                    // BindMembers must run before the text and value selections are restored,
                    // because it is what fills those two lists.
                    if (VisualsDropDownList.TrySetSelectedValue(ComboAdapter.Properties[ComboAdapter.ComboVisualIdKey]?.ToString()))
                    {
                        this.BindMembers();

                        // Text adapter property
                        this.DataTextDropDownList.TrySetSelectedValue(ComboAdapter.Properties[ComboAdapter.ComboDataSourceTextFieldKey]?.ToString());

                        // Value adapter property
                        this.DataValueDropDownList.TrySetSelectedValue(ComboAdapter.Properties[ComboAdapter.ComboDataSourceValueFieldKey]?.ToString());
                    }
                }
            }
            // Rebound on every request in Predefined mode, after the click handlers have changed
            // Choices, so the grid shows the new order and the new selection.
            if (DataSourceType == ComboDashboardFilterPropertiesAdapter.DataSourceType.Predefined)
            {
                this.ChoicesGrid.DataSource = this.Choices;
                ChoicesGrid.DataBind();
                
            }

            DesignUtils.RegisterStyleSheet(this.Page, "dashboardFiltersEditorcss", "~/Web/UI/Analytics/Resources/Styles/FiltersWizard.css");
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Registration lets the hosting editor call UpdateProperties on this view when it
            // saves.
            Editor.RegisterFilterPropertiesEditor(this);
        }

        protected void OnVisualsDropDownListSelectedIndexChanged(object sender, EventArgs e)
        {
            this.BindMembers();
        }

        protected void OnSwichCustomChoiceModeClick(object sender, EventArgs e)
        {
            DataSourceType = ComboDashboardFilterPropertiesAdapter.DataSourceType.Predefined;
            this.ChangeVisibilityPanels();
        }

        protected void OnSwichTileDataModeClick(object sender, EventArgs e)
        {
            // Typed choices are kept in Choices while Visual mode is active, and the selection is
            // cleared.
            this.SaveChoicesGrid();
            SelectedChoice = -1;
            DataSourceType = ComboDashboardFilterPropertiesAdapter.DataSourceType.Visual;
            this.ChangeVisibilityPanels();                       
        }
        protected void OnAddChoiceClick(object sender, EventArgs e)
        {
            this.SaveChoicesGrid();
            // Examples: with 3 choices and no selection the new item goes in at 3, the end; with
            // row 0 selected it goes in at 1; with an empty list, -1 + 1 puts it at 0.
            var selectedIndex = this.GetSelectedRowIndex();
            //If there is no selected item and some items added, insert new one directly below last one
            if (selectedIndex == -1 && Choices.Count > 0)
            {
                selectedIndex = Choices.Count - 1;
            }
            int insertIndex = selectedIndex + 1;
            // The new row gets a default name such as Choice4, and it becomes the selected row.
            Choices.Insert(insertIndex, new ComboBoxDashboardFilterItem { Text = SetDefaultChoiceName() });
            SelectedChoice = insertIndex;            
        }

        protected void OnUpButtonClick(object sender, EventArgs e)
        {
            this.SaveChoicesGrid();
            var selectedIndex = this.GetSelectedRowIndex();
            SelectedChoice = selectedIndex;
            // At row 0 or with no selection nothing moves, and the selection stays at 0 or -1.
            // From row 2, rows 2 and 1 swap and the selection follows to 1.
            if (selectedIndex > 0)
            {
                this.SwapFilterItems(selectedIndex, selectedIndex - 1);
                SelectedChoice = selectedIndex - 1;
            }
        }

        protected void OnDownButtonClick(object sender, EventArgs e)
        {
            this.SaveChoicesGrid();
            var selectedIndex = this.GetSelectedRowIndex();
            SelectedChoice = selectedIndex;
            // The last row and "no selection" are left in place; otherwise the row swaps with the
            // one below it and the selection follows.
            if (selectedIndex > -1 && selectedIndex < Choices.Count - 1)
            {
                this.SwapFilterItems(selectedIndex, selectedIndex + 1);
                SelectedChoice = selectedIndex + 1;
            }
        }

        protected void OnDeleteButtonClick(object sender, EventArgs e)
        {
            this.SaveChoicesGrid();
            var selectedIndex = this.GetSelectedRowIndex();
            if (selectedIndex > -1)
            {
                // The selection is cleared, so no row is highlighted after the delete.
                SelectedChoice = -1;
                Choices.RemoveAt(selectedIndex);
            }
        }

        protected void OnChoicesGridItemDataBound(object sender, GridItemEventArgs e)
        {
            var dataItem = e.Item as GridDataItem;
            if (dataItem == null)
                return;

            ComboBoxDashboardFilterItem dataValue = (ComboBoxDashboardFilterItem)e.Item.DataItem;
            if (dataValue == null)
            {
                return;
            }
            // Marking the row selected here is what lets GetSelectedRowIndex find it on the next
            // postback.
            if (dataItem.ItemIndex == SelectedChoice)
            {
                dataItem.Selected = true;
            }
            var textEdit = dataItem.FindControl<RadTextBox>("Text");
            var valueEdit = dataItem.FindControl<RadTextBox>("Value");
            var order = dataItem.FindControl<Label>("Order");
            textEdit.Text = dataValue.Text;
            // Each editor carries its row index as an attribute, in addition to its text.
            textEdit.Attributes["index-row"] = dataItem.ItemIndex.ToString();
            valueEdit.Text = dataValue.Value;
            valueEdit.Attributes["index-row"] = dataItem.ItemIndex.ToString();
            // The order label shows a 1-based position: row 0 shows 1.
            order.Text = (dataItem.ItemIndex + 1).ToString();

        }

        protected void OnUniqueTextValidator(object source, ServerValidateEventArgs args)
        {
            this.SaveChoicesGrid();

            // Texts are grouped with the default string comparison, so it is case-sensitive: "A"
            // and "a" do not clash, but two rows with "A" do.
            var invalid = Choices
                .GroupBy((n) => n.Text)
                .Select(group => new { ChoiceName = group.Key, Count = group.Count() })
                .Where((g) => g.Count > 1);
            if (invalid.Count() > 0)
            {
                args.IsValid = false;
                ((CustomValidator)source).ErrorMessage = string.Join("- ",invalid.Select((c) => string.Format("\"{0}\" appears more than once.\n", c.ChoiceName)).ToArray());

            }            
        }

        private bool GetIsPersistedQueryAggregated(Visual visual)
        {
            var dataView = (EntityModelDataView)visual?.DataViewReference?.DataView;
            var queryName = dataView?.QueryName;
            var query = GetSelectedQuery(queryName);
            // Returns true when the visual's data view has a non-empty Select. Such visuals are
            // left out of the visual drop-down.
            return !string.IsNullOrEmpty(dataView?.Select);

        }
        private SelleZo.Sequence.Data.Modeling.EntityQuery GetSelectedQuery(string queryName)
        {
            if (queryName == null)
            {
                return null;
            }
            
            // The query is read from the model of the stream's first data source, which is
            // expected to be an EntityModelDataSource.
            return ((EntityModelDataSource)DataStream.DataSources.First()).DataModel.EntityModelFactory.GetModel(Workspace).GetQuery(queryName);
            
        }

        private void SaveChoicesGrid()
        {
            // Grid rows are bound from Choices in the same order, so ItemIndex addresses the
            // matching item. This copy must run before any insert, swap or remove, or the edits
            // would land on the wrong item.
            foreach (GridDataItem item in this.ChoicesGrid.Items)
            {
                var textEdit = item.FindControl<RadTextBox>("Text");
                var valueEdit = item.FindControl<RadTextBox>("Value");
                var index = item.ItemIndex;
                Choices[index].Text = textEdit.Text;
                Choices[index].Value = valueEdit.Text;
            }
        }

        private int GetSelectedRowIndex()
        {
            if (this.ChoicesGrid.SelectedItems.Count == 0)
            {
                return -1;
            }
            // Only the first selected row counts; with none selected the result is -1.
            return this.ChoicesGrid.SelectedItems[0].ItemIndex;
        }

        private void SwapFilterItems(int index1, int index2)
        {
            var temp = Choices[index1];
            Choices[index1] = Choices[index2];
            Choices[index2] = temp;
        }

        private void BindMembers()
        {
            Guid visualId;
            var visualSelectedId = this.VisualsDropDownList.SelectedValue;
            var memberView = string.Empty;

            // A value that is not a Guid, a visual with no data view, or a visual with no query
            // name leaves memberView empty, so both member lists end up empty.
            if (Guid.TryParse(visualSelectedId, out visualId))
            {
                memberView = (((EntityModelDataView)this.DataStream.Visuals.FirstOrDefault((Visual v) => v.Id == visualId)?.DataViewReference?.DataView)?.QueryName);    
            }

            this.DataTextDropDownList.Items.Clear();
            this.DataValueDropDownList.Items.Clear();

            if (string.IsNullOrEmpty(memberView) == false)
            {
                var workspace = (SelleZo.Sequence.Data.Modeling.IEntityModelWorkspace)this.Host.GetService(typeof(SelleZo.Sequence.Data.Modeling.IEntityModelWorkspace));
                // The same query members fill both the text and value lists.
                var properties = ((EntityModelDataSource)DataStream.DataSources.First()).DataModel.EntityModelFactory.GetModel(workspace).GetQuery(memberView)?.ElementType.Members;
                DataTextDropDownList.DataSource = properties;
                this.DataTextDropDownList.DataBind();
                // A blank first entry means no member is selected until the user picks one.
                this.DataTextDropDownList.Items.Insert(0, new System.Web.UI.WebControls.ListItem());

                DataValueDropDownList.DataSource = properties;
                this.DataValueDropDownList.DataBind();
                this.DataValueDropDownList.Items.Insert(0, new System.Web.UI.WebControls.ListItem());

            }
        }

        private void ChangeVisibilityPanels()
        {
            // Exactly one of the two panels is visible at a time, chosen by the current mode.
            if (DataSourceType == ComboDashboardFilterPropertiesAdapter.DataSourceType.Visual)
            {
                this.VisualDataSource.Visible = true;
                this.PredefinedDataSource.Visible = false;
                
            }
            else
            {
                this.VisualDataSource.Visible = false;
                this.PredefinedDataSource.Visible = true;
            }
        }

        private string SetDefaultChoiceName()
        {
            int indexChoice = 0;
            // Prefix matching ignores case. Example: "Choice1", "choice3" and "Choices" give
            // numbers 1, 3 and 0, so the max is 3 and the result is "Choice4". With no matching
            // names the result is "Choice1".
            var choices = Choices.Where((i) => !string.IsNullOrEmpty(i.Text) && i.Text.StartsWith(choiceName, StringComparison.OrdinalIgnoreCase));
            if (choices != null && choices.Count() > 0)
            {
                indexChoice = choices.Max((f) => GetChoiceNumber(f.Text));
            }            
            return choiceName + (indexChoice + 1).ToString();
        }

        private static int GetChoiceNumber(string name)
        {
            int number;
            // Text after the prefix that is not an integer, such as "s" in "Choices", counts as 0.
            if (!int.TryParse(name.Substring(choiceName.Length), out number))
            {
                return 0;
            }
            return number;
        }

    }
}
