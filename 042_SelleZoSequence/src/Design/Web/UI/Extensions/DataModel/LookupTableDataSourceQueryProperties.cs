/*
 * Lets a designer pick the table behind a lookup-table query reference in an entity data model,
 * from one of three lists: system ("sys"), user ("user") or external ("ext") namespaces. On first
 * load it either prepares a new pick or restores an existing reference found by QueryName. Later
 * postbacks rebuild the lists, set the alias, and point the Add, Edit and View buttons at a modal
 * editor wizard. State that must survive postbacks lives in view state. The wizard's result comes
 * back through a session slot whose key is passed to the wizard in the query string. DoUpdate
 * writes the chosen table and alias into the model builder's container.
 */
namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Data.Modeling;
    using SelleZo.Sequence.Data.Modeling.Emit;
    using SelleZo.Sequence.Data.Modeling.Design;
    using SelleZo.Sequence.Design.Web;
    using SelleZo.Sequence.Design.Web.UI.Data;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Web.UI;
    using SelleZo.Sequence.Web.UI.Extensions;
    public class LookupTableDataSourceQueryProperties : ComponentDesignerView<EntityDataModel>, IEntityModelClient
    {
        /// <summary>
        /// The fewest rows a table list box shows; longer lists grow to fit every item.
        /// </summary>
        private const int DefaultRowsValue = 20;
        private const string QueryRemovedOrRenamed = "The selected query was removed or renamed.";
        /// <summary>
        /// Dot padding appended to each list item's first column before it is cut to 39 characters,
        /// so short names line up in a fixed-width column.
        /// </summary>
        private static string blankString = "........................................................";

        /// <summary>
        /// The selected value (GeneralTable, UserTable or ExternalTable) decides which of the three
        /// list boxes below is filled, shown and read.
        /// </summary>
        protected RadioButtonList TableTypeRadioButtonList;
        protected ListBox GeneralTableListBox;
        protected ListBox UserTableListBox;
        protected ListBox ExternalTableListBox;
        protected CustomValidator cvTableListBox;
        protected Button AddButton;
        protected Button EditButton;
        protected Button ViewButton;
        protected TextBox SelectedTableTextBox;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected TextBox AliasTextBox;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected CustomValidator CustomValidator1;
        protected CustomValidator CustomValidator2;
        protected TextBox ConnectionStringTextBox;
        protected Button ConnectionStringButton;

        /// <summary>
        /// Alias of the query reference being edited, kept in view state. DoUpdate uses it to find
        /// an existing reference before renaming it.
        /// </summary>
        public string QueryName
        {
            get { return ViewState.Get<string>("QueryName"); }
            set
            {
                // Every assignment also copies the name into session state under a fixed key,
                // separate from the per-instance view state copy.
                Session["SelectedQueryName"] = value;
                ViewState.Set("QueryName", value);
            }
        }
        /// <summary>
        /// Full entity name of the chosen table, kept as text. It is cast to EntityName or
        /// EntityNamespace when a local name or scheme is needed.
        /// </summary>
        public string TableName
        {
            get { return ViewState.Get<string>("TableName"); }
            set { ViewState.Set("TableName", value); }
        }
        /// <summary>
        /// True when DoUpdate should define a new query reference rather than rename the one named
        /// by QueryName. Picking any list item sets it.
        /// </summary>
        public bool IsNew
        {
            get { return ViewState.Get<bool>("IsNew"); }
            set { ViewState.Set("IsNew", value); }
        }
        public bool IsExternal
        {
            get { return ViewState.Get<bool>("IsExternal"); }
            set { ViewState.Set("IsExternal", value); }
        }
        /// <summary>
        /// Taken from the hosting page, which must implement IDataModel or the cast throws.
        /// </summary>
        public EntityDataModel DataModel
        {
            get
            {
                return ((IDataModel)Page).DataModel;
            }
        }

        internal DesigntimeEntityModelFactory EntityModelFactory
        {
            get { return ((IDataModel)Page).EntityModelFactory; }
        }        

        /// <summary>
        /// Passed to the wizard dialog as its client value control. The explicit IEntityModelClient
        /// member returns it, so subclasses can override both at once.
        /// </summary>
        protected virtual string EntityModelClientName
        {
            get { return "__EntityModelBuilder"; }
        }

        /// <summary>
        /// Session slot the editor wizard reads through the key in NewQueryReferencePathVar. An
        /// absent slot reads as an empty string, and the Add and Edit handlers null it after use.
        /// </summary>
        private string NewQueryReferencePath
        {
            get { return Session[NewQueryReferencePathVar] == null ? string.Empty : Session[NewQueryReferencePathVar].ToString(); }
            set { Session[NewQueryReferencePathVar] = value; }
        }

        /// <summary>
        /// Per-instance session key built once from a fresh Guid and kept in view state. Two
        /// instances of this view in one session therefore never share a slot.
        /// </summary>
        private string NewQueryReferencePathVar
        {
            get
            {
                if (ViewState["newQueryReferencePathVar"] == null)
                    ViewState.Set("newQueryReferencePathVar", "NewQueryReferencePath" + Guid.NewGuid());
                return ViewState.Get<string>("newQueryReferencePathVar");
            }
            set { ViewState.Set("newQueryReferencePathVar", value); }
        }

        private IEntityDataModelService entityDataModelService;

        /// <summary>
        /// Resolved from the workflow engine on first use and cached for the rest of the request.
        /// </summary>
        private IEntityDataModelService EntityDataModelService
        {
            get
            {
                if (entityDataModelService == null)
                    entityDataModelService = WorkflowRuntime.Engine.GetService<IEntityDataModelService>();
                return entityDataModelService;
            }
        }

        /// <summary>
        /// The form is set up only on the first request. The connection string button is rewired
        /// and disabled on every request, postbacks included.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!IsPostBack)
            {
                if (DataModel != null)
                {
                    // A new reference starts in user-table mode with an empty list selection. Only
                    // Add is enabled, and its dialog opens the wizard in new mode.
                    if (IsNew)
                    {
                        TableTypeRadioButtonList.SelectedValue = "UserTable";
                        FillUserTableList(null);
                        UserTableListBox.Visible = true;
                        AliasTextBox.ReadOnly = true;
                        AddButton.Enabled = true;
                        EditButton.Enabled = false;
                        ViewButton.Enabled = false;
                        IsExternal = false;
                        SetButtonAction(AddButton, true, false, false);
                    }
                    else
                    {
                        IsExternal = false;
                        // Yields null when QueryName no longer names a reference. The form is then
                        // left at its markup defaults.
                        var query = EntityModelFactory.Builder.Container.GetQueryReference(QueryName);
                        if (query != null)
                        {
                            // The same reference path is cast two ways: to an entity name for its
                            // local name and to a namespace for its scheme. The scheme's prefix
                            // picks the table type.
                            var name = (EntityName)query.ReferencePath;
                            var ns = (EntityNamespace)query.ReferencePath;

                            SelectedTableTextBox.Text = name.LocalName;
                            TableName = query.ReferencePath;
                            AliasTextBox.Text = query.Name;
                            QueryName = query.Name;
                            SelectedTableTextBox.ReadOnly = true;


                            // A user table can be edited and viewed but not added again. The list
                            // is disabled so the existing reference keeps its table.
                            if (ns.Scheme.StartsWith("user"))
                            {
                                TableTypeRadioButtonList.SelectedValue = "UserTable";
                                FillUserTableList(query.ReferencePath);
                                AddButton.Enabled = false;
                                EditButton.Enabled = true;
                                ViewButton.Enabled = true;

                                SetButtonAction(EditButton, false, false, false);
                                SetButtonAction(ViewButton, false, true, false);

                                UserTableListBox.Enabled = false;
                            }
                            else if (ns.Scheme.StartsWith("sys"))
                            {
                                TableTypeRadioButtonList.SelectedValue = "GeneralTable";
                                FillGeneralTablesList(query.ReferencePath);

                                AddButton.Enabled = false;
                                EditButton.Enabled = false;
                                ViewButton.Enabled = true;

                                SetButtonAction(ViewButton, false, true, false);

                                GeneralTableListBox.Enabled = false;
                            }
                            else if (ns.Scheme.StartsWith("ext"))
                            {
                                // The connection box shows the scheme with every "ext" and every
                                // dot removed; for example, a scheme "ext.Sales" gives "Sales".
                                // The selected-table box then shows the namespace container
                                // without its trailing "/" plus local name.
                                ConnectionStringTextBox.Text = ns.Scheme.Replace("ext", "").Replace(".", "");
                                SelectedTableTextBox.Text = ns.Container.Replace("/" + name.LocalName, "");
                                FillExternalTableList(query.ReferencePath);
                                SelectedTableTextBox.ReadOnly = true;

                                TableTypeRadioButtonList.SelectedValue = "ExternalTable";
                                IsExternal = true;
                                AddButton.Enabled = false;
                                EditButton.Enabled = true;
                                ViewButton.Enabled = true;

                                SetButtonAction(EditButton, false, false, true);
                                SetButtonAction(ViewButton, false, true, true);

                                ExternalTableListBox.Enabled = false;
                            }
                            // The table type is fixed once an existing reference is loaded. Only
                            // the list matching the restored type is shown.
                            TableTypeRadioButtonList.Enabled = false;

                            GeneralTableListBox.Visible = TableTypeRadioButtonList.SelectedValue == "GeneralTable";
                            UserTableListBox.Visible = TableTypeRadioButtonList.SelectedValue == "UserTable";
                            ExternalTableListBox.Visible = TableTypeRadioButtonList.SelectedValue == "ExternalTable";
                        }
                    }
                }
            }

            // The connection string dialog writes its value into ConnectionStringTextBox on the
            // client. The button stays disabled, so the text box is filled from server state only.
            var options = new ConnectionStringsWizardOptions(this);
            options.ClientValueControl = ConnectionStringTextBox.ClientID;
            ConnectionStringButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(options);
            ConnectionStringButton.Enabled = false;
        }

        /// <summary>
        /// Fills the system-table list from every system namespace the workspace has a container
        /// for. Only real queries are listed, not references. The list then grows to fit and
        /// re-selects selectedValue.
        /// </summary>
        private void FillGeneralTablesList(string selectedValue)
        {
            var modelService = WorkflowRuntime.Engine.GetService<IEntityModelWorkspace>();

            var queriesList = new Dictionary<string, string>();

            var namespaces = EntityDataModelService.GetSystemNamespaces();

            // Built before the loop so the scheme check further down can use it. A null or empty
            // selectedValue gives the conversion result for that input.
            EntityNamespace selectedNamespace = selectedValue;

            foreach (EntityNamespace name in namespaces)
            {
                var container = modelService.GetContainer(name);

                if (container != null)
                {
                    foreach (var entityQueryReference in container.Queries)
                    {
                        if (entityQueryReference.IsReference == false)
                            queriesList[(string)entityQueryReference.Name] = (entityQueryReference.Name.LocalName + blankString).Substring(0, 39) + entityQueryReference.DataSource.Table;
                    }
                }
            }

            GeneralTableListBox.DataTextField = "value";
            GeneralTableListBox.DataValueField = "key";
            // Sorted by the displayed text, so the order follows local name first and table
            // second.
            GeneralTableListBox.DataSource = queriesList.OrderBy(q => q.Value);
            GeneralTableListBox.DataBind();

            // First attempt at restoring the selection. Its result is ignored here and tested
            // again below.
            GeneralTableListBox.TrySetSelectedValueAdvanced(selectedValue);

            // Only when reopening an existing reference: if the stored system path is gone from
            // the list, the dialog alerts and closes. Any exception from the namespace check is
            // swallowed, leaving the list unselected.
            if (!IsNew && !string.IsNullOrEmpty(selectedValue))
            {
                try
                {
                    if (selectedNamespace != null && selectedNamespace.Scheme.StartsWith("sys") && !GeneralTableListBox.TrySetSelectedValueAdvanced(selectedValue))
                        ShowErrorAndClose(QueryRemovedOrRenamed);
                }
                catch { }
            }

            // Items under 20 keep 20 rows; otherwise one spare row is added, so 30 items give 31
            // rows.
            if (GeneralTableListBox.Items.Count < DefaultRowsValue)
                GeneralTableListBox.Rows = DefaultRowsValue;
            else
                GeneralTableListBox.Rows = GeneralTableListBox.Items.Count + 1;

            // An empty list is stretched to full width so it still shows as a box.
            if (GeneralTableListBox.Items.Count == 0)
                GeneralTableListBox.Width = Unit.Percentage(100);
            else
                GeneralTableListBox.Width = Unit.Empty;

            // Fourteen pixels per row, so the 20-row minimum is 280 pixels tall.
            GeneralTableListBox.Height = Unit.Pixel(GeneralTableListBox.Rows * 14);
        }

        /// <summary>
        /// Same steps as FillGeneralTablesList over user namespaces. A missing stored path closes
        /// the dialog even for a new reference, since IsNew is not tested here.
        /// </summary>
        private void FillUserTableList(string selectedValue)
        {
            var modelService = WorkflowRuntime.Engine.GetService<IEntityModelWorkspace>();

            var queriesList = new Dictionary<string, string>();

            var namespaces = EntityDataModelService.GetUserNamespaces();

            EntityNamespace selectedNamespace = selectedValue;

            foreach (EntityNamespace name in namespaces)
            {
                var container = modelService.GetContainer(name);

                if (container != null)
                {
                    foreach (var entityQueryReference in container.Queries)
                    {
                        if (entityQueryReference.IsReference == false)
                            queriesList[(string)entityQueryReference.Name] = (entityQueryReference.Name.LocalName + blankString).Substring(0, 39) + entityQueryReference.DataSource.Table;
                    }
                }
            }

            UserTableListBox.DataTextField = "value";
            UserTableListBox.DataValueField = "key";
            UserTableListBox.DataSource = queriesList.OrderBy(q => q.Value);
            UserTableListBox.DataBind();

            UserTableListBox.TrySetSelectedValueAdvanced(selectedValue);

            if (!string.IsNullOrEmpty(selectedValue))
            {
                try
                {
                    // The check fires only when the path's scheme is "user". Paths from another
                    // table type just leave the list unselected.
                    if (selectedNamespace != null && selectedNamespace.Scheme.StartsWith("user") && !UserTableListBox.TrySetSelectedValueAdvanced(selectedValue))
                        ShowErrorAndClose(QueryRemovedOrRenamed);
                }
                catch { }
            }

            if (UserTableListBox.Items.Count < DefaultRowsValue)
                UserTableListBox.Rows = DefaultRowsValue;
            else
                UserTableListBox.Rows = UserTableListBox.Items.Count + 1;

            if (UserTableListBox.Items.Count == 0)
                UserTableListBox.Width = Unit.Percentage(100);
            else
                UserTableListBox.Width = Unit.Empty;

            UserTableListBox.Height = Unit.Pixel(UserTableListBox.Rows * 14);
        }

        /// <summary>
        /// Same steps over external namespaces. Here each item shows the table name padded or cut
        /// to 39 characters, followed by the query's namespace, because local names alone do not
        /// tell external sources apart.
        /// </summary>
        private void FillExternalTableList(string selectedValue)
        {
            var service = WorkflowRuntime.Engine.GetService<IEntityModelWorkspace>();
            var queriesList = new Dictionary<string, string>();
            var namespaces = EntityDataModelService.GetExternalNamespaces();

            EntityNamespace selectedNamespace = selectedValue;

            foreach (EntityNamespace name in namespaces)
            {
                var container = service.GetContainer(name);

                if (container != null)
                {
                    foreach (var entityQueryReference in container.Queries)
                    {
                        if (entityQueryReference.IsReference == false)
                            queriesList[(string)entityQueryReference.Name] = (entityQueryReference.DataSource.Table + blankString).Substring(0, 39) + (string)entityQueryReference.Name.Namespace;
                    }
                }
            }

            ExternalTableListBox.DataTextField = "value";
            ExternalTableListBox.DataValueField = "key";
            ExternalTableListBox.DataSource = queriesList.OrderBy(q => q.Value);
            ExternalTableListBox.DataBind();

            ExternalTableListBox.TrySetSelectedValueAdvanced(selectedValue);

            if (!string.IsNullOrEmpty(selectedValue))
            {
                try
                {
                    // A stored external path that is no longer listed alerts and closes the
                    // dialog, whether or not the reference is new.
                    if (selectedNamespace != null && selectedNamespace.Scheme.StartsWith("ext"))
                        if (!ExternalTableListBox.TrySetSelectedValueAdvanced(selectedValue))
                            ShowErrorAndClose(QueryRemovedOrRenamed);
                }
                catch { }
            }

            // Sizing follows the same rule as the other two lists: at least 20 rows, 14 pixels
            // each.
            if (ExternalTableListBox.Items.Count < DefaultRowsValue)
                ExternalTableListBox.Rows = DefaultRowsValue;
            else
                ExternalTableListBox.Rows = ExternalTableListBox.Items.Count + 1;

            if (ExternalTableListBox.Items.Count == 0)
                ExternalTableListBox.Width = Unit.Percentage(100);
            else
                ExternalTableListBox.Width = Unit.Empty;

            ExternalTableListBox.Height = Unit.Pixel(ExternalTableListBox.Rows * 14);
        }

        /// <summary>
        /// Runs when the table type changes. Every field and button is reset, then the new type's
        /// list is filled. The previous pick is restored only when TableName belongs to that type's
        /// scheme.
        /// </summary>
        protected void OnRadioButtonListSelectedIndexChanged(object sender, EventArgs e)
        {
            SelectedTableTextBox.Text = string.Empty;
            AliasTextBox.Text = string.Empty;
            AliasTextBox.ReadOnly = true;

            ConnectionStringTextBox.Text = string.Empty;
            ConnectionStringButton.Enabled = false;

            // Parsed before the lists are refilled so the scheme of the last pick can be compared
            // with the newly chosen type.
            var ns = (EntityNamespace)TableName;
            var name = (EntityName)(TableName);

            IsExternal = false;
            AddButton.Enabled = false;
            EditButton.Enabled = false;
            ViewButton.Enabled = false;

            switch (((RadioButtonList)sender).SelectedValue)
            {
                case "GeneralTable":
                    {
                        FillGeneralTablesList(TableName);

                        // Returning to the system tab with a system pick restores its name and
                        // alias. View is enabled only if TableName is not empty.
                        if (ns != null && ns.Scheme.StartsWith("sys"))
                        {
                            ViewButton.Enabled = !string.IsNullOrEmpty(TableName);

                            SetButtonAction(ViewButton, false, true, false);

                            SelectedTableTextBox.Text = name.LocalName;
                            AliasTextBox.Text = QueryName;
                        }
                    }
                    break;

                case "UserTable":
                    {
                        FillUserTableList(TableName);

                        // The user tab always allows adding a new user table, even with nothing
                        // selected.
                        AddButton.Enabled = true;
                        SetButtonAction(AddButton, true, false, false);

                        if (ns != null && ns.Scheme.StartsWith("user"))
                        {
                            EditButton.Enabled = !string.IsNullOrEmpty(TableName);

                            SetButtonAction(EditButton, false, false, false);

                            SelectedTableTextBox.Text = name.LocalName;
                            AliasTextBox.Text = QueryName;

                            ViewButton.Enabled = true;
                            SetButtonAction(ViewButton, false, true, false);
                        }
                    }
                    break;

                case "ExternalTable":
                    {
                        FillExternalTableList(TableName);
                        AddButton.Enabled = true;

                        // The external tab opens the wizard in external mode and makes the alias
                        // editable at once.
                        SetButtonAction(AddButton, true, false, true);

                        IsExternal = true;

                        AliasTextBox.ReadOnly = false;
                        // A previous external pick is restored only for an existing reference. A
                        // new one keeps the boxes cleared.
                        if (ns != null && !IsNew && ns.Scheme.StartsWith("ext"))
                        {
                            EditButton.Enabled = !string.IsNullOrEmpty(TableName);
                            ViewButton.Enabled = true;

                            SetButtonAction(EditButton, false, false, true);
                            SetButtonAction(ViewButton, false, true, true);

                            SelectedTableTextBox.Text = name.LocalName;
                            AliasTextBox.Text = QueryName;
                        }
                    }
                    break;
            }

            // Exactly one list box is visible: the one matching the radio value.
            GeneralTableListBox.Visible = ((RadioButtonList)sender).SelectedValue == "GeneralTable";
            UserTableListBox.Visible = ((RadioButtonList)sender).SelectedValue == "UserTable";
            ExternalTableListBox.Visible = ((RadioButtonList)sender).SelectedValue == "ExternalTable";

        }

        /// <summary>
        /// Picking a system table adopts its local name as both the table text and the default
        /// alias. It also marks the reference as new. QueryName and TableName are set before
        /// SetButtonAction, which copies them into the dialog options.
        /// </summary>
        protected void OnGeneralTableListBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            var name = (EntityName)GeneralTableListBox.SelectedValue;

            SelectedTableTextBox.Text = name.LocalName;
            AliasTextBox.Text = name.LocalName;
            AliasTextBox.ReadOnly = false;
            QueryName = name.LocalName;
            TableName = name.ToString();
            AddButton.Enabled = false;
            EditButton.Enabled = false;
            ViewButton.Enabled = true;
            IsNew = true;

            SetButtonAction(ViewButton, false, true, false);
        }

        /// <summary>
        /// Like the system handler, but a user table also enables Add and Edit. All three dialogs
        /// carry the freshly stored QueryName and TableName.
        /// </summary>
        protected void OnUserTableListBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            var name = (EntityName)UserTableListBox.SelectedValue;

            SelectedTableTextBox.Text = name.LocalName;
            AliasTextBox.Text = name.LocalName;
            AliasTextBox.ReadOnly = false;
            QueryName = name.LocalName;
            TableName = name.ToString();
            AddButton.Enabled = true;
            EditButton.Enabled = true;
            ViewButton.Enabled = true;
            IsNew = true;

            SetButtonAction(AddButton, true, false, false);
            SetButtonAction(EditButton, false, false, false);
            SetButtonAction(ViewButton, false, true, false);
        }

        /// <summary>
        /// External version of the list pick: the same field updates, with every dialog opened in
        /// external mode.
        /// </summary>
        protected void OnExternalTableListBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            var name = (EntityName)ExternalTableListBox.SelectedValue;
            SelectedTableTextBox.Text = name.LocalName;
            AliasTextBox.Text = name.LocalName;
            AliasTextBox.ReadOnly = false;
            QueryName = name.LocalName;
            TableName = name.ToString();
            AddButton.Enabled = true;
            EditButton.Enabled = true;
            ViewButton.Enabled = true;
            IsNew = true;

            SetButtonAction(AddButton, true, false, true);
            SetButtonAction(EditButton, false, false, true);
            SetButtonAction(ViewButton, false, true, true);
        }

        /// <summary>
        /// Validates the form and writes the pick into the model builder. It returns false on a
        /// blank alias, an empty table box, or when the table's data model cannot be loaded.
        /// Otherwise it returns true, even when there is no data model to write to.
        /// </summary>
        public bool DoUpdate()
        {
            if (string.IsNullOrEmpty(AliasTextBox.Text.Trim()) || string.IsNullOrEmpty(SelectedTableTextBox.Text))
            {
                return false;
            }

            // Stays the empty name if the radio value matches none of the three cases.
            EntityName entityName = string.Empty;
            if (DataModel != null)
            {
                EntityModelBuilder builder = EntityModelFactory.Builder;
                switch (TableTypeRadioButtonList.SelectedValue)
                {
                    case "GeneralTable":
                        {
                            entityName = (EntityName)GeneralTableListBox.SelectedValue;
                        }
                        break;
                    case "UserTable":
                        {
                            entityName = (EntityName)UserTableListBox.SelectedValue;
                        }
                        break;
                    case "ExternalTable":
                        {
                            entityName = (EntityName)ExternalTableListBox.SelectedValue;
                        }
                        break;
                }
                try
                {
                    // Called only to prove the namespace's data model can be loaded. Any exception
                    // is shown to the user and stops the update before the builder changes.
                    this.EntityDataModelService.GetDataModel(entityName.Namespace);
                }
                catch (Exception ex)
                {
                    Host.GetService<IUIService>().ShowError(ex.Message);
                    return false;
                }

                // The namespace is imported at most once; an existing import is left as is.
                if (builder.GetImport((string)entityName.Namespace) == null)
                {
                    builder.DefineImport((string)entityName.Namespace);
                }

                // A new reference is defined under the trimmed alias. An existing one is found by
                // its old QueryName and renamed to the alias, so QueryName must still hold the old
                // name at this point.
                var query = IsNew ? builder.Container.DefineQueryReference(AliasTextBox.Text.Trim()) : builder.Container.GetQueryReference(QueryName);
                query.Name = AliasTextBox.Text.Trim();
                query.TypeKind = EntityQueryTypeKind.LookupTable;
                query.ReferencePath = entityName.ToString();
                // Stored last so a later update finds the reference under its new name.
                QueryName = AliasTextBox.Text.Trim();
            }

            return true;
        }

        public override void SaveTo(EntityDataModel component)
        {

        }

        /// <summary>
        /// Wires a button to open the lookup-table editor wizard as a modal dialog. The options
        /// take QueryName and TableName as they are at the time of the call, so callers must set
        /// those first. The wizard gets the session key for handing back a new reference path.
        /// </summary>
        private void SetButtonAction(Button button, bool isNew, bool isReadOnly, bool isExteral)
        {
            var options = new DataSourcesOptions(this, Host.ComponentQuery);
            options.QueryName = QueryName;
            options.ReferencePath = TableName;
            options.IsNew = isNew;
            options.IsReadOnly = isReadOnly;
            options.IsExternal = isExteral;
            options.Url = "~/Web/UI/Extensions/DataModel/LookupTableDataSourceEntityEditorWizard.aspx";
            options.ClientValueControl = EntityModelClientName;
            options.QueryString["newQueryReferencePathVar"] = NewQueryReferencePathVar;
            // With a ScriptManager on the page, its dialog reference is used so the handler works
            // after partial postbacks; otherwise the plain client script manager builds it.
            var scriptManager = ScriptManager.GetCurrent(Page);
            if (scriptManager != null)
                button.OnClientClick = scriptManager.GetShowModalDialogReference(options);
            else
                button.OnClientClick = Page.ClientScript.GetShowModalDialogReference(options);
        }

        /// <summary>
        /// Registers a startup script through ScriptManager when the page has one, so it also runs
        /// after an asynchronous postback. Otherwise the classic ClientScript registration is used.
        /// </summary>
        private void JsScriptRegistrator(string name, string script)
        {
            if (ScriptManager.GetCurrent(Page) != null)
                ScriptManager.RegisterStartupScript(Page, typeof(Page), name, script, true);
            else
                Page.ClientScript.RegisterStartupScript(typeof(Page), name, script, true);
        }

        /// <summary>
        /// Alias uniqueness check: a name already used by a query or a query reference in the
        /// container is invalid. An existing reference that keeps its own name passes; for example,
        /// editing "Orders" and leaving "Orders" is valid, while a new "Orders" is not.
        /// </summary>
        protected void CheckQueryName(object source, ServerValidateEventArgs args)
        {
            args.IsValid = true;

            var name = args.Value;

            if (!IsNew && QueryName == name)
                return;

            var builder = EntityModelFactory.Builder;

            if (builder.Container.GetQuery(name) != null)
                args.IsValid = false;

            if (builder.Container.GetQueryReference(name) != null)
                args.IsValid = false;
        }

        /// <summary>
        /// Only the character rules are checked here; uniqueness is checked by CheckQueryName.
        /// </summary>
        protected void CheckCharacters(object source, ServerValidateEventArgs args)
        {
            args.IsValid = SelleZo.Sequence.Data.Modeling.Design.DesigntimeEntityModelHelper.IsValidEntityQueryName(args.Value);
        }

        /// <summary>
        /// Runs after the Add dialog returns. The list is refilled with the path the wizard left in
        /// session, and if that path is selected, the form adopts the new table as a new reference.
        /// </summary>
        protected void OnAddButtonClick(object sender, EventArgs e)
        {
            if (TableTypeRadioButtonList.SelectedValue == "UserTable")
            {
                FillUserTableList(NewQueryReferencePath);
                if (!string.IsNullOrEmpty(UserTableListBox.SelectedValue))
                {
                    EntityName name = (EntityName)UserTableListBox.SelectedValue;
                    QueryName = name.LocalName;
                    IsNew = true;
                    TableName = name.ToString();
                    SelectedTableTextBox.Text = name.LocalName;
                    // QueryName was just set to the local name, so the alias always ends up as the
                    // local name here.
                    AliasTextBox.Text = string.IsNullOrEmpty(QueryName) ? name.LocalName : QueryName;
                    AliasTextBox.ReadOnly = false;
                    AddButton.Enabled = true;
                    EditButton.Enabled = true;
                    ViewButton.Enabled = true;

                    SetButtonAction(AddButton, true, false, false);
                    SetButtonAction(EditButton, false, false, false);
                    SetButtonAction(ViewButton, false, true, false);
                }
            }
            else if (TableTypeRadioButtonList.SelectedValue == "ExternalTable")
            {
                FillExternalTableList(NewQueryReferencePath);
                if (!string.IsNullOrEmpty(ExternalTableListBox.SelectedValue))
                {
                    var name = (EntityName)ExternalTableListBox.SelectedValue;
                    QueryName = name.LocalName;
                    IsNew = true;
                    TableName = name.ToString();
                    SelectedTableTextBox.Text = name.LocalName;
                    AliasTextBox.Text = string.IsNullOrEmpty(QueryName) ? name.LocalName : QueryName;
                    AliasTextBox.ReadOnly = false;
                    AddButton.Enabled = true;
                    EditButton.Enabled = true;
                    ViewButton.Enabled = true;

                    SetButtonAction(AddButton, true, false, true);
                    SetButtonAction(EditButton, false, false, true);
                    SetButtonAction(ViewButton, false, true, true);
                }
            }

            // Cleared whether or not a table was adopted, so a later click cannot reuse a stale
            // path.
            NewQueryReferencePath = null;
        }

        /// <summary>
        /// Runs after the Edit dialog returns. Only when the wizard left a path does the list
        /// reload and the table box move to it. QueryName, IsNew and the alias are kept, so the
        /// reference keeps its identity.
        /// </summary>
        protected void OnEditButtonClick(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(NewQueryReferencePath))
            {
                if (TableTypeRadioButtonList.SelectedValue == "UserTable")
                {
                    FillUserTableList(NewQueryReferencePath);
                    if (!string.IsNullOrEmpty(UserTableListBox.SelectedValue))
                    {
                        EntityName name = (EntityName)UserTableListBox.SelectedValue;
                        TableName = name.ToString();
                        SelectedTableTextBox.Text = name.LocalName;
                        AliasTextBox.ReadOnly = false;
                        AddButton.Enabled = true;
                        EditButton.Enabled = true;
                        ViewButton.Enabled = true;

                        SetButtonAction(AddButton, true, false, false);
                        SetButtonAction(EditButton, false, false, false);
                        SetButtonAction(ViewButton, false, true, false);
                    }
                }
                else if (TableTypeRadioButtonList.SelectedValue == "ExternalTable")
                {
                    FillExternalTableList(NewQueryReferencePath);
                    if (!string.IsNullOrEmpty(ExternalTableListBox.SelectedValue))
                    {
                        var name = (EntityName)ExternalTableListBox.SelectedValue;
                        TableName = name.ToString();
                        SelectedTableTextBox.Text = name.LocalName;
                        AliasTextBox.ReadOnly = false;
                        AddButton.Enabled = true;
                        EditButton.Enabled = true;
                        ViewButton.Enabled = true;

                        SetButtonAction(AddButton, true, false, true);
                        SetButtonAction(EditButton, false, false, true);
                        SetButtonAction(ViewButton, false, true, true);
                    }
                }
            }

            // The handed-back path is consumed once, as in OnAddButtonClick.
            NewQueryReferencePath = null;
        }

        /// <summary>
        /// Requires a selection in the list for the current table type. With no type selected,
        /// args.IsValid keeps the value it came in with.
        /// </summary>
        protected void cvTableListBox_ServerValidate(object source, ServerValidateEventArgs args)
        {
            if (TableTypeRadioButtonList.SelectedValue == "UserTable")
            {
                args.IsValid = !string.IsNullOrEmpty(UserTableListBox.SelectedValue);
                return;
            }
            if (TableTypeRadioButtonList.SelectedValue == "GeneralTable")
            {
                args.IsValid = !string.IsNullOrEmpty(GeneralTableListBox.SelectedValue);
                return;
            }
            if (TableTypeRadioButtonList.SelectedValue == "ExternalTable")
            {
                args.IsValid = !string.IsNullOrEmpty(ExternalTableListBox.SelectedValue);
                return;
            }
        }

        /// <summary>
        /// Alerts the message and asks the top window to close this dialog. The message is placed
        /// between double quotes in script, so it must not contain unescaped quotes; the only
        /// caller passes the fixed QueryRemovedOrRenamed text.
        /// </summary>
        private void ShowErrorAndClose(string message)
        {
            StringBuilder script = new StringBuilder();
            script.AppendFormat("alert(\"{0}\");\n", message);
            script.Append("top.closeDialog(window);\n");
            // A fixed script key means repeated calls in one request register the script only
            // once.
            JsScriptRegistrator("ShowErrorAndClose", script.ToString());

        }

        string IEntityModelClient.EntityModelClientName
        {
            get { return this.EntityModelClientName; }
        }
    }
}
