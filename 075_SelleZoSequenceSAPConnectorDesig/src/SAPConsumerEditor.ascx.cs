/*
 * Edits one SAP consumer definition: its name, its connection name and a grid of the definitions
 * in its model. Functions can be added to the model through a search dialog and edited through a
 * dialog on each row. The whole SAPConsumerDefinition moves between requests in a hidden form
 * field named __SAPDefinition: SaveViewState serializes it with LosFormatter, and LoadViewState
 * deserializes it from the posted form before the event handlers run. OnPreRender creates or loads
 * the definition once, and the grid reads the model through the nested DefinitionsGridViewManager.
 * The host calls Save and Delete, which write to table storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.SAPConnector.Models;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.SAPConnector.Utility;
using SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP.Models;
using System.IO;


namespace SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP
{
    public class SAPConsumerEditor : SystemDefinitionObjectUserControl<ISystemDefinitionObject>
    {
        /// <summary>
        /// Id of a function that OnAddDefinitionButtonClick has just added; it is non-null only
        /// during that handler's DataBind, so the matching row can open its edit dialog
        /// automatically.
        /// </summary>
        private string tempSelectedDefinitionId;
        /// <summary>
        /// Not kept in ViewState. LoadViewState restores it on each postback from the
        /// __SAPDefinition hidden field; otherwise the host or OnPreRender assigns it.
        /// </summary>
        private SAPConsumerDefinition definition;

        protected HiddenField NewDefinitionTypeHiddenField;
        protected HiddenField NewDefinitionNameHiddenField;
        protected HiddenField NewDefinitionDescriptionHiddenField;
        protected TextBox NameTextBox;
        protected TextBox ConnectionStringTextBox;
        protected Button ConnectionStringButton;
        protected GridView DefinitionsGridView;
        protected ObjectDataSource DefinitionsGridViewDs;
        protected LinkButton AddDefinitionButton;

        public SAPConsumerEditor()
        {
            tempSelectedDefinitionId = null;
        }
        
        public SAPConsumerDefinition Definition
        {
            get { return definition; }
            set { definition = value; }
        }
        /// <summary>
        /// Stored in ViewState and true until the first Save adds the consumer to storage. It
        /// decides whether Save adds or updates and whether Delete does anything.
        /// </summary>
        public bool IsNew
        {
            get { return ViewState.Get<bool>("IsNew"); }
            set { ViewState.Set("IsNew", value); }
        }
        public override Guid SystemTableId
        {
            get { return SAPConsumerDefinition.TableDataSourceGuid; }
        }
        /// <summary>
        /// Set at the end of the first OnPreRender, so the text boxes are filled from Definition
        /// only once and later postbacks keep what the user typed. The grid's data source returns
        /// nothing until it is true.
        /// </summary>
        private bool Initialized
        {
            get { return ViewState.Get<bool>("Initialized"); }
            set { ViewState.Set("Initialized", value); }
        }
        private string ImagesLocation
        {
            get { return "~/Web/UI/SAP/Resources/Images/"; }
        }

        /// <summary>
        /// Copies the text boxes into Definition, calls Update on it and then stores it. Definition
        /// must already be set, which OnPreRender or LoadViewState ensures. Nothing happens when
        /// page validation, including OnNameServerValidate, fails.
        /// </summary>
        public void Save()
        {
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                SAPConsumerDefinition consumer = Definition;
                consumer.Name = NameTextBox.Text;
                consumer.ConnectionName = ConnectionStringTextBox.Text;

                // update consumer
                consumer.Update();

                if(IsNew)
                {
                    // add consumer to table storage
                    AddSystemDefinitionObject(consumer);
                    // Cleared so that a second Save on the same editor updates the stored consumer
                    // instead of adding it again.
                    IsNew = false;
                }
                else
                {
                    // update consumer in table storage
                    UpdateSystemDefinitionObject(consumer);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Removes the stored consumer by its Id. A consumer that was never saved, with IsNew still
        /// true, has nothing in storage, so it is skipped.
        /// </summary>
        public void Delete()
        {
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                // Delete the consumer from table storage
                ISystemDefinitionObject consumer = Definition;
                if (!IsNew)
                {
                    DeleteSystemDefinitionObject(consumer.Id);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Handlers and data source settings are wired on every load, because handlers attached in
        /// code are not kept between requests.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            NameTextBox.TextChanged += OnNameTextBoxTextChanged;
            ConnectionStringTextBox.TextChanged += OnConnectionStringTextBoxTextChanged;
            AddDefinitionButton.Click += OnAddDefinitionButtonClick;

            // ObjectDataSource creates DefinitionsGridViewManager from this type name and calls
            // GetDefinitions and DeleteDefinition on it. OnDefinitionsGridViewDsObjectCreating
            // supplies the instance, because the class needs a reference to this editor.
            DefinitionsGridViewDs.TypeName = typeof(DefinitionsGridViewManager).AssemblyQualifiedName;
            DefinitionsGridViewDs.SelectMethod = "GetDefinitions";
            DefinitionsGridViewDs.ObjectCreating += OnDefinitionsGridViewDsObjectCreating;
            DefinitionsGridViewDs.Selecting += OnDefinitionsGridViewDsSelecting;
            DefinitionsGridViewDs.DeleteMethod = "DeleteDefinition";
            // These names and types must match DeleteDefinition(string id, byte type), or
            // ObjectDataSource cannot find the method.
            DefinitionsGridViewDs.DeleteParameters.Add(new Parameter("id", System.TypeCode.String));
            DefinitionsGridViewDs.DeleteParameters.Add(new Parameter("type", System.TypeCode.Byte));
            DefinitionsGridView.RowDataBound += OnDefinitionsGridViewRowDataBound;

        }
        /// <summary>
        /// Restores Definition from the posted __SAPDefinition field, which SaveViewState wrote or
        /// the edit dialog's callback replaced. The formatter uses MAC checking and the same key
        /// modifier as SaveViewState, so both places must keep the string "__SAPDefinition". When
        /// the field is absent, Definition stays as the host set it.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);

            // LOAD POST DATA !!!
            string hDef = Page.Request.Form["__SAPDefinition"];
            if (hDef != null)
            {
                System.Web.UI.LosFormatter formatter = new System.Web.UI.LosFormatter(true, "__SAPDefinition");
                this.definition = (SAPConsumerDefinition)formatter.Deserialize(hDef);
            }
        }
        protected override void OnPreRender(EventArgs e)
        {
            // Registered so the dialogs' client script can write into them. The connection string
            // dialog fills ConnectionStringTextBox, and the add-definition callback fills the
            // three hidden fields that OnAddDefinitionButtonClick reads.
            this.RegisterControlOnClient(ConnectionStringTextBox);
            this.RegisterControlOnClient(NewDefinitionTypeHiddenField);
            this.RegisterControlOnClient(NewDefinitionNameHiddenField);
            this.RegisterControlOnClient(NewDefinitionDescriptionHiddenField);

            SAPConnectionStringsWizardOptions scsOptions = new SAPConnectionStringsWizardOptions(this);
            scsOptions.ClientValueControl = "ConnectionStringTextBox";
            ConnectionStringButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(scsOptions);

            SearchWizardOptions searchOptions = new SearchWizardOptions(this);
            // The dialog URL passes through getAddNewDefinitionUrl before the dialog opens, and
            // the dialog's return value goes to addDefinitionCallback on the client.
            searchOptions.ClientUrlModifier = "function(url){ return getAddNewDefinitionUrl(url); }";
            searchOptions.ClientCallback = "function(retval){ return addDefinitionCallback(retval); }";
            AddDefinitionButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(searchOptions);

            if (!Initialized)
            {
                // A new consumer starts from an empty definition. For an existing one, the host
                // must already have set Definition so its name and connection name can fill the
                // text boxes.
                if (IsNew)
                {
                    Definition = new SAPConsumerDefinition();
                }
                else
                {
                    SAPConsumerDefinition definition = Definition;
                    NameTextBox.Text = definition.Name;
                    ConnectionStringTextBox.Text = definition.ConnectionName;
                }

                Initialized = true;
            }

            base.OnPreRender(e);
        }
        /// <summary>
        /// Serializes Definition on every request into the __SAPDefinition hidden field, which
        /// LoadViewState reads on the next postback. When a ScriptManager exists, the field is
        /// registered through it so partial postbacks also send it. Definition must be non-null
        /// here, which OnPreRender ensures on the first render.
        /// </summary>
        protected override object SaveViewState()
        {
            System.Web.UI.LosFormatter formatter = new System.Web.UI.LosFormatter(true, "__SAPDefinition");
            StringWriter sw = new StringWriter();
            formatter.Serialize(sw, Definition);
            string hSerializedDef = sw.ToString();

            if (ScriptManager.GetCurrent(this.Page) != null)
            {
                ScriptManager.RegisterHiddenField(this.Page, "__SAPDefinition", hSerializedDef);
            }
            else
            {
                this.Page.ClientScript.RegisterHiddenField("__SAPDefinition", hSerializedDef);
            }

            return base.SaveViewState();
        }
        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            // Force Client Read-Only because we want the EventValidation to detection modifications on client side.
            ConnectionStringTextBox.ReadOnly = true;
            base.Render(writer);
        }

        /// <summary>
        /// Rejects a name that another consumer already uses, compared case-insensitively. With a
        /// stored consumer "Prod", a new one named "prod" fails. When editing, the definition's own
        /// Id is excluded, so keeping its current name passes.
        /// </summary>
        protected void OnNameServerValidate(object source, ServerValidateEventArgs args)
        {
            IEnumerable<SAPConsumerDefinition> consumers;

            if (IsNew)
            {
                consumers = SAPConsumerDefinition.GetConsumers(this).Where(d => string.Compare(d.Name, args.Value, true) == 0); ;
            }
            else
            {
                Guid definitionId = Definition.Id;
                consumers = SAPConsumerDefinition.GetConsumers(this).Where(d => d.Id != definitionId && string.Compare(d.Name, args.Value, true) == 0);
            }

            args.IsValid = !consumers.Any();
        }
        /// <summary>
        /// Keeps Definition in step with the text box on postback; an empty name is not written.
        /// </summary>
        private void OnNameTextBoxTextChanged(object sender, EventArgs e)
        {
            if (Definition != null && !string.IsNullOrEmpty(NameTextBox.Text))
            {
                Definition.Name = NameTextBox.Text;
            }
        }
        private void OnConnectionStringTextBoxTextChanged(object sender, EventArgs e)
        {
            if (Definition != null && !string.IsNullOrEmpty(NameTextBox.Text))
            {
                Definition.ConnectionName = ConnectionStringTextBox.Text;
            }
        }
        /// <summary>
        /// Builds a function definition from the connection string and from the name and
        /// description the search dialog left in the hidden fields. It adds the function to the
        /// model and rebinds the grid so the new row opens its edit dialog. Errors are shown
        /// through IUIService, and the finally block clears tempSelectedDefinitionId in every case.
        /// </summary>
        private void OnAddDefinitionButtonClick(object sender, EventArgs e)
        {
            try
            {
                FunctionDefinition function = Definition.Model.CreateFunctionDefinition(this, ConnectionStringTextBox.Text, NewDefinitionNameHiddenField.Value, NewDefinitionDescriptionHiddenField.Value);
                Definition.Model.Functions.Add(function);

                tempSelectedDefinitionId = function.Id;
                DefinitionsGridView.DataBind();
            }
            catch (Exception ex)
            {
                this.GetService<IUIService>().ShowError(ex);
            }
            finally
            {
                tempSelectedDefinitionId = null;
            }
        }
        /// <summary>
        /// Sets each data row's icon, name and description from its definition. Only Function rows
        /// get an edit dialog; rows of other types, and of unknown types shown with the function
        /// icon, get no edit script.
        /// </summary>
        private void OnDefinitionsGridViewRowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType != DataControlRowType.DataRow)
            {
                return;
            }

            GridViewRow row = e.Row;
            DefinitionBase definition = (DefinitionBase)row.DataItem;
            string imageName;
            SAPConsumerPageOptions editOptions = null;

            switch (definition.Type)
            {
                case DefinitionType.Function:
                    editOptions = new FunctionWizardOptions(this);
                    imageName = "function.gif";
                    break;
                case DefinitionType.Table:
                    imageName = "table.gif";
                    break;
                case DefinitionType.Query:
                    imageName = "query.gif";
                    break;
                case DefinitionType.IDoc:
                    imageName = "idoc.gif";
                    break;
                case DefinitionType.BWCube:
                    imageName = "bwcube.gif";
                    break;
                default:
                    imageName = "function.gif";
                    break;
            }

            ((Image)row.FindControl("TypeImage")).ImageUrl = ImagesLocation + imageName;
            ((Literal)row.FindControl("NameLiteral")).Text = definition.Name;
            ((Literal)row.FindControl("DescriptionLiteral")).Text = definition.Description;

            if (editOptions != null)
            {
                editOptions.DefinitionId = definition.Id;
                // The dialog returns the edited definition, and the callback stores it in the
                // __SAPDefinition hidden field. LoadViewState then deserializes it as the new
                // Definition on the next postback.
                editOptions.ClientValueControl = "__SAPDefinition";
                editOptions.ClientCallback = "function(val){ if (val != undefined){ " + editOptions.ClientValueControl + ".value = val; }; return false; }";

                Button EditButton = (Button)row.FindControl("EditButton");
                EditButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(editOptions) + ";";

                // True only for the row of a function just added in OnAddDefinitionButtonClick. A
                // startup script clicks that row's edit button after 200 ms, so the edit dialog
                // opens at once.
                if (tempSelectedDefinitionId == definition.Id)
                {
                    ScriptManager.RegisterStartupScript(
                        this.Page,
                        typeof(Page),
                        "EditDefinitionScript",
                        "window.setTimeout(function(){ document.getElementById(\"" + EditButton.ClientID + "\").click(); }, 200);",
                        true);
                }
            }
        }
        /// <summary>
        /// Supplies the instance that ObjectDataSource would otherwise try to build with a
        /// parameterless constructor, which DefinitionsGridViewManager lacks.
        /// </summary>
        private void OnDefinitionsGridViewDsObjectCreating(object sender, ObjectDataSourceEventArgs e)
        {
            e.ObjectInstance = new DefinitionsGridViewManager(this);
        }
        private void OnDefinitionsGridViewDsSelecting(object sender, ObjectDataSourceSelectingEventArgs e)
        {
        }

        private class DefinitionsGridViewManager
        {

            private SAPConsumerEditor editor;

            public DefinitionsGridViewManager(SAPConsumerEditor editor)
            {
                this.editor = editor;
            }

            /// <summary>
            /// Returns an empty array until the editor is initialized, so Definition is not read
            /// before OnPreRender has set it. After that it returns all definitions sorted by name;
            /// OrderBy is stable, so equal names keep GetData's type order.
            /// </summary>
            public System.Collections.IEnumerable GetDefinitions()
            {
                if (editor.Initialized)
                {
                    return GetData().OrderBy(d => d.Name);
                }

                return new DefinitionBase[0];
            }
            /// <summary>
            /// Only functions can be removed, and every function whose id matches is removed. Any
            /// other type throws the exception that ThrowUtil.NotSupportedException returns.
            /// </summary>
            public void DeleteDefinition(string id, byte type)
            {
                switch ((DefinitionType)type)
                {
                    case DefinitionType.Function:
                        editor.Definition.Model.Functions.RemoveAll(d => d.Id == id);
                        break;
                    default:
                        throw ThrowUtil.NotSupportedException();
                }
            }
            /// <summary>
            /// Yields the definitions lazily in a fixed type order: tables, functions, queries, BW
            /// cubes, then IDocs.
            /// </summary>
            private IEnumerable<DefinitionBase> GetData()
            {
                Definitions definitions = editor.Definition.Model;

                foreach (TableDefinition item in definitions.Tables)
                {
                    yield return item;
                }

                foreach (FunctionDefinition item in definitions.Functions)
                {
                    yield return item;
                }

                foreach (QueryDefinition item in definitions.Queries)
                {
                    yield return item;
                }

                foreach (BWCubeDefinition item in definitions.BWCubes)
                {
                    yield return item;
                }

                foreach (IDocDefinition item in definitions.IDocs)
                {
                    yield return item;
                }
            }
        }
    }
}
