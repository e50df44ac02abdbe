/*
 * Edits a form activity's entity data model across a five-page wizard, working on a clone of the
 * activity's model rather than the model itself. Between requests, the clone and the entity model
 * fragment written by the lazily built factory are serialized and protected with MachineKey. A
 * startup script pushes them into a hidden form field, and LoadViewState reads that field back on
 * the next postback. The Next and Back handlers reroute page indexes for the fast-track and
 * view-first paths, and fast track creates a default user table. On finish, SaveTo copies data
 * sources and the fragment into the activity, and the response writes a script that opens the
 * studio and closes the dialog.
 */
namespace SelleZo.Sequence.Design.Web.UI.Forms.Activities
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Xml;

    using SelleZo.Sequence;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Data.Modeling;
    using SelleZo.Sequence.Data.Modeling.Design;
    using SelleZo.Sequence.Data.Modeling.Emit;
    using SelleZo.Sequence.Linq;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.DataAnnotations;
    using SelleZo.Sequence.Design.Web;
    using SelleZo.Sequence.Design.Web.UI.Activities;
    using SelleZo.Sequence.Design.Web.UI.Extensions;
    using SelleZo.Sequence.Design.Web.UI.Extensions.DataModel;
    using SelleZo.Sequence.Forms.Activities;
    using SelleZo.Sequence.Forms.Core;
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Design.Forms;
    using SelleZo.Sequence.Web.Utility;

    /// <summary>
    /// Wizard view over an IFormActivity that also exposes its working model through IDataModel, so
    /// child data source controls can share the same EntityDataModel instance.
    /// </summary>
    public class FormActivityWizard : SelleZo.Sequence.Design.Web.UI.ComponentDesignerWizardView<IFormActivity>, IDataModel
    {
        #region Fields

        /// <summary>
        /// Working copy of the activity's model; it is replaced on each postback that carries the
        /// hidden field, via LoadStateFromString.
        /// </summary>
        private EntityDataModel dataModel;
        /// <summary>
        /// Built on first access from dataModel and Host and never serialized itself; its builder
        /// state reaches the client only as DataModel.EntityModelFragment through DataModelString.
        /// </summary>
        private DesigntimeEntityModelFactory entityModelFactory;

        #endregion

        #region Protected Members

        protected WizardForm WizardForm;
        protected WizardTemplatedPage ActivityDetailsPage;
        protected UpdateProgress UpdateProgress1;

        #endregion

        #region Constructors

        public FormActivityWizard()
        {

        }

        #endregion

        #region Public Properties

        public override WizardForm Wizard
        {
            get { return WizardForm; }
        }

        /// <summary>
        /// Saving is driven from OnWizardFormFinishButtonClick, which calls Host.TrySave itself.
        /// </summary>
        public override Boolean AutoAttachSaveEvents
        {
            get { return false; }
        }

        public EntityDataModel DataModel
        {
            get { return dataModel; }
            set { dataModel = value; }
        }

        /// <summary>
        /// Returns null while DataModel is null, because EnsureEntityModelFactory only builds the
        /// factory once a model exists.
        /// </summary>
        public DesigntimeEntityModelFactory EntityModelFactory
        {
            get
            {
                EnsureEntityModelFactory();
                return entityModelFactory;
            }
        }

        /// <summary>
        /// Activity name with every space removed, so "Order Review" becomes "OrderReview";
        /// EnsureChildControls makes sure the ActivityDetails control exists before it is read.
        /// </summary>
        public String DefaultQueryName
        {
            get
            {
                EnsureChildControls();
                return CurrentActivityDetails.Name.Replace(" ", "");
            }
        }

        /// <summary>
        /// Used as both the name and the id of the hidden input, so the posted value can be found
        /// in Request.Form under the same key.
        /// </summary>
        protected virtual String EntityModelClientName
        {
            get { return "__EntityModelBuilder"; }
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Each Current* property looks its control up on a fixed wizard page index; reordering the
        /// pages breaks these lookups and the index numbers used in the navigation handlers.
        /// </summary>
        private ActivityDetails CurrentActivityDetails
        {
            get { return WizardForm.WizardPages[0].FindControl<ActivityDetails>("ActivityDetails"); }
        }

        private DataSourcesList CurrentDataSourcesList
        {
            get { return WizardForm.WizardPages[2].FindControl<DataSourcesList>("DataSourcesListControl"); }
        }

        private FormDetails CurrentFormDetails
        {
            get { return WizardForm.WizardPages[1].FindControl<FormDetails>("FormDetailsControl"); }
        }

        private TableDataSourceEntityEditor CurrentTableEntityEditor
        {
            get { return WizardForm.WizardPages[3].FindControl<TableDataSourceEntityEditor>("TableEntityEditorControl"); }
        }

        private CreationModeSelection CurrentCreationModeSelection
        {
            get { return WizardForm.WizardPages[4].FindControl<CreationModeSelection>("CreationModeSelectionControl"); }
        }

        /// <summary>
        /// Reading this has a side effect: when a factory exists, its current builder state is
        /// written into DataModel.EntityModelFragment before serializing, so the fragment always
        /// matches the edits made this request.
        /// </summary>
        private String DataModelString
        {
            get
            {
                if (entityModelFactory != null)
                {
                    var sb = new StringBuilder();
                    using (var writer = XmlWriter.Create(sb))
                    {
                        entityModelFactory.WriteTo(writer);
                    }

                    DataModel.EntityModelFragment = sb.ToString();
                }

                return Utils.DataModelSerializer(DataModel);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Clears the activity's data sources before adding the wizard's list, so sources removed
        /// in the wizard disappear from the activity; the EntityModelFactory getter builds the
        /// factory if needed, so the branch runs whenever DataModel is set.
        /// </summary>
        public override void SaveTo(IFormActivity formActivity)
        {

            base.SaveTo(formActivity);

            if (EntityModelFactory != null)
            {
                var formDataModel = formActivity.DataModel;

                formDataModel.DataSources.Clear();
                foreach (DataSourceDefinition dss in DataModel.DataSources)
                {
                    formDataModel.DataSources.Add(dss);
                }

                var sb = new StringBuilder();
                using (var writer = XmlWriter.Create(sb))
                {
                    EntityModelFactory.WriteTo(writer);
                }

                formDataModel.EntityModelFragment = sb.ToString();

                // Flags the host's submit so that table changes from the designed model are
                // applied when the edit context is submitted.
                Host.CurrentEditContext.SubmitChangesOptions.ApplyDataTableChanges = true;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// LoadViewState runs before Load, so on postbacks DataModel already holds the model
        /// restored from the hidden field. Only the first request clones the component's model,
        /// which keeps edits away from the component until SaveTo.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (!IsPostBack)
            {
                var formActivity = (IFormActivity)Host.Designer.Component;
                var currentDataModel = formActivity.DataModel;
                var dataModelClone = new EntityDataModel();
                currentDataModel.CloneTo(dataModelClone);

                this.DataModel = dataModelClone;
                this.CurrentFormDetails.ActivityId = formActivity.Id;
            }

            // The data sources list receives the same model and factory instances on every
            // request, so its edits land in the state that gets serialized.
            this.CurrentDataSourcesList.DataModel = DataModel;
            this.CurrentDataSourcesList.EntityModelFactory = EntityModelFactory;

            // Event subscriptions do not survive a postback, so the handlers are attached again on
            // every load; OK and Finish share one handler.
            WizardForm.OkButtonClick += new EventHandler(OnWizardFormFinishButtonClick);
            WizardForm.FinishButtonClick += new EventHandler(OnWizardFormFinishButtonClick);
            WizardForm.NextButtonClick += new EventHandler<WizardFormNavigationEventArgs>(OnWizardFormNextButtonClick);
            WizardForm.BackButtonClick += new EventHandler<WizardFormNavigationEventArgs>(OnWizardFormBackButtonClick);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            EntityContainerBuilder container = EntityModelFactory.Builder.Container;
            // Fast track is offered only while the container has zero or one query, for example 0
            // queries enables it and 2 disables it.
            CurrentFormDetails.EnableFastTrack = container.Queries.Count() <= 1;

            ScriptManager scriptManager = ScriptManager.GetCurrent(Page);

            WizardForm.WizardPages[0].Title = WfUtil.GetActivityDisplayName((Sequence.Activity)Host.Designer.Component) + " Activity Properties";

            // On the form details page, the Next button becomes a Finish button when a duplicate
            // form is used, and a custom step button otherwise.
            if (WizardForm.ActivePageIndex == 1)
            {
                var page = WizardForm.ActivePage as WizardTemplatedPage;
                if (page != null)
                {
                    // Find the Wizard's Next button and change its text and button properties depending
                    // on the state of UseDuplicateForm
                    WizardButton wizardButton = page.FooterTemplateContainer.FindControl<WizardButton>("Next");
                    if (CurrentFormDetails.UseDuplicateForm)
                    {
                        wizardButton.Text = Resources.Texts.NextStepButtonTextDuplicateForm;
                        wizardButton.ButtonType = WizardButtonType.Finish;
                    }
                    else
                    {
                        wizardButton.Text = Resources.Texts.NextStepButtonTextModifyForm;
                        wizardButton.ButtonType = WizardButtonType.Custom;
                    }
                }

                // Explicitly update the updateable part to update the next button.

                if (scriptManager.IsInAsyncPostBack)
                {
                    var updatePanel = page.FooterTemplateContainer.FindControl<UpdatePanel>("UpdatePanel2");
                    updatePanel.Update();
                }
            }
            else if (WizardForm.ActivePageIndex == 3)
            {
                // On the table definition page, this blocks the Backspace key (which 8) unless
                // focus is in an editable INPUT, so that the key does not navigate the browser
                // back.
                string script = @"$(document).keydown(function (e) {
                var active = document.activeElement;
                if (e.which === 8 && (($(active).attr('readonly') && active.tagName == 'INPUT') || active.tagName != 'INPUT')) {
                    e.preventDefault();
                }});";

                // Registers the script through ScriptManager when the page has one, so it also
                // runs after partial postbacks, and falls back to ClientScript otherwise.
                if (ScriptManager.GetCurrent(Page) != null)
                {
                    ScriptManager.RegisterStartupScript(Page, typeof(Page), "NoBackspace", script, true);
                }
                else
                {
                    Page.ClientScript.RegisterStartupScript(typeof(Page), "NoBackspace", script.ToString(), true);
                }
            }
        }

        /// <summary>
        /// Overrides the default next index. From page 1, fast track jumps to page 3 and creates or
        /// selects the user table, and view-first jumps to page 4. From page 2, Next goes to page
        /// 4. Any other case keeps the wizard's default.
        /// </summary>
        protected void OnWizardFormNextButtonClick(object sender, WizardFormNavigationEventArgs e)
        {
            switch (e.CurrentPageIndex)
            {
                case 1: // Form details
                    // Reset first, so a fast-track choice made on an earlier pass does not stick
                    // once the user picks another path.
                    CurrentCreationModeSelection.UseFastTrack = false;
                    if (CurrentFormDetails.UseFastTrack)
                    {
                        e.NextPageIndex = 3;
                        CurrentCreationModeSelection.UseFastTrack = true;
                        CurrentCreationModeSelection.DefaultQueryName = this.DefaultQueryName;
                        CreateUserTable();
                    }
                    else if (CurrentFormDetails.CreateViewFirst)
                    {
                        e.NextPageIndex = 4;
                    }
                    break;
                case 2: // User table selection
                    e.NextPageIndex = 4;
                    break;
            }

            if (e.NextPageIndex == 4)
            {
                // Whenever the creation mode page is next, it is invalidated so that it rebuilds
                // from the current model and fast-track flag.
                CurrentCreationModeSelection.Invalidate();
            }
        }

        /// <summary>
        /// Mirrors the Next routing. Back from page 3 returns to page 1, skipping the data source
        /// list. From page 4 it returns to page 1 for view-first, or to page 2 when fast track is
        /// off. Fast track without view-first keeps the default index.
        /// </summary>
        protected void OnWizardFormBackButtonClick(object sender, WizardFormNavigationEventArgs e)
        {
            if (e.CurrentPageIndex == 3) // Table definition
            {
                e.NextPageIndex = 1;
            }
            else if (e.CurrentPageIndex == 4) // Creation Mode
            {
                if (CurrentFormDetails.CreateViewFirst)
                {
                    e.NextPageIndex = 1;
                }
                else if (!CurrentFormDetails.UseFastTrack)
                {
                    e.NextPageIndex = 2;
                }
            }
        }

        protected void OnWizardFormFinishButtonClick(object sender, EventArgs e)
        {
            Exception ex;
            // The || short-circuits, so CurrentFormDetails.Update runs only after a successful
            // save. On any failure the wizard stays open, and the exception message is shown only
            // when TrySave returned an exception.
            if (!Host.TrySave(this, out ex) || !CurrentFormDetails.Update())
            {
                IUIService uiService = GetService<IUIService>();
                if (ex != null)
                {
                    uiService.ShowError(ex.Message);
                }

                return;
            }

            // On success the normal page is replaced by a minimal HTML page whose script opens the
            // studio for the root component and closes the dialog; Response.End stops the rest of
            // the request.
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("window.open('../../Web/UI/UXStudio/default.aspx?" + Host.RootComponentQuery + "', '_blank');\n");

            Response.Write("top.closeDialog(window)\n");

            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }

        protected override void LoadViewState(object savedState)
        {
            // state[0] is the base view state, matching the one-element array that SaveViewState
            // returns.
            var state = (object[])savedState;

            base.LoadViewState(state[0]);

            // The model comes from the posted hidden field rather than from view state; a missing
            // or empty value leaves DataModel unchanged.
            String dataModelState = Page.Request.Form[EntityModelClientName];
            LoadStateFromString(dataModelState);
        }

        protected override object SaveViewState()
        {
            // The serialized model, with its fragment refreshed, is protected before being sent to
            // the client.
            String state = ProtectState(DataModelString);

            // The script creates the hidden input inside the form if it is not there yet, then
            // sets its value, so the protected state posts back with the next submit.
            string script = "if ($(\"#" + EntityModelClientName + "\").length == 0) {\r\n" +
                            "    $(\"form\").append(\"<input type='hidden' name='" + EntityModelClientName + "' id='" + EntityModelClientName + "' />\");\r\n" +
                            "}\r\n" +
                            "$(\"#" + EntityModelClientName + "\").val(" + JsUtil.EncloseJsValueString(state) + ");\r\n";


            var scriptManager = ScriptManager.GetCurrent(Page);

            if (scriptManager != null)
            {
                ScriptManager.RegisterStartupScript(Page,
                                                    typeof(Page),
                                                    "EntityModelStateScript",
                                                    script,
                                                    true);
            }
            else
            {
                Page.ClientScript.RegisterStartupScript(typeof(Page),
                                                        "EntityModelStateScript",
                                                        script,
                                                        true);
            }

            // State for classes inheriting from this.
            return new[] { base.SaveViewState() };
        }

        #endregion

        #region Private Methods

        private void LoadStateFromString(String state)
        {
            if (state != null && state.Length > 0)
            {
                // Reverses ProtectState and then deserializes; MachineKey.Unprotect throws if the
                // value was altered or was produced under different purposes.
                dataModel = Utils.DataModelDeserializer(UnprotectState(state));
            }
        }

        /// <summary>
        /// Null or empty input is returned unchanged; otherwise the UTF-8 bytes are protected using
        /// the class's full name and "EntityModelState" as purposes, then Base64-encoded.
        /// </summary>
        private static String ProtectState(String state)
        {
            if (String.IsNullOrEmpty(state))
            {
                return state;
            }

            byte[] protectedBytes = MachineKey.Protect(Encoding.UTF8.GetBytes(state), typeof(FormActivityWizard).FullName, "EntityModelState");
            return Convert.ToBase64String(protectedBytes);
        }

        private static String UnprotectState(String protectedState)
        {
            // Must use exactly the same purpose strings as ProtectState, or unprotection fails.
            byte[] stateBytes = MachineKey.Unprotect(Convert.FromBase64String(protectedState), typeof(FormActivityWizard).FullName, "EntityModelState");
            return Encoding.UTF8.GetString(stateBytes);
        }

        private void EnsureEntityModelFactory()
        {
            // Builds the factory at most once per request, from whatever dataModel is set at first
            // access together with the Host.
            if (entityModelFactory == null && DataModel != null)
            {
                entityModelFactory = new DesigntimeEntityModelFactory(dataModel, Host);
            }
        }

        /// <summary>
        /// When the container has no query, this defines a new table-backed list data source plus a
        /// data source, entity and query, all named DefaultQueryName, and registers the data source
        /// in DataModel. Otherwise it reuses the first existing query. Either way, the table editor
        /// is pointed at the result.
        /// </summary>
        private void CreateUserTable()
        {
            EntityModelBuilder builder = EntityModelFactory.Builder;

            if (builder.Container.Queries.Count() == 0)
            {
                Guid tableKey = Guid.NewGuid();
                // Format "N" gives 32 hex digits without hyphens, so the name is "UACT" followed
                // by those digits, unique per call.
                var tableName = "UACT" + tableKey.ToString("N");
                String defaultQueryName = DefaultQueryName;

                // Create and configure list data source
                var listDataSource = new LinqDataSourceDefinition(tableKey);
                listDataSource.Name = defaultQueryName;
                listDataSource.TableName = tableName;
                listDataSource.SchemaName = "dbo";
                // One key field, fldIActId, with an empty expression as its value; the secondary
                // key arrays hold one empty entry each, keeping the arrays the same length.
                listDataSource.KeyFields = new string[] { "fldIActId" };
                listDataSource.KeyValues = new SqExpression[] { SqExpression.Empty };
                listDataSource.SecondaryKeyFields = new string[] { String.Empty };
                listDataSource.SecondaryKeyValues = new SqExpression[] { SqExpression.Empty };
                listDataSource.UseDefaultConnection = true;
                listDataSource.TableType = LinqDataSourceDefinitionType.Table;

                DataModel.DataSources.Add(listDataSource);

                // Define data source
                builder.Container.DefineDataSource(defaultQueryName).TypeKind = SelleZo.Sequence.Data.Modeling.EntityDataSourceTypeKind.List;

                EntityTypeBuilder entityBuilder = builder.Container
                    .DefineEntity(defaultQueryName);
                entityBuilder.DataSource = defaultQueryName;

                var queryBuilder = builder.Container.DefineQuery(defaultQueryName);
                queryBuilder.DataSource = defaultQueryName;
                queryBuilder.TypeKind = SelleZo.Sequence.Data.Modeling.EntityQueryTypeKind.List;
                queryBuilder.ElementType = defaultQueryName;

                // Define keys
                entityBuilder.DefineProperty("fldId", new EntityPropertyAttribute
                {
                    TypeKind = EntityTypeKind.Int32,
                    IsIdentity = true,
                    IsPrimaryKey = true,
                    Nullable = false
                });
                entityBuilder.DefineProperty("fldIWfId", new EntityPropertyAttribute
                {
                    TypeKind = EntityTypeKind.Int32,
                    Nullable = false,
                    IsSystem = true
                });
                entityBuilder.DefineProperty("fldIActId", new EntityPropertyAttribute
                {
                    TypeKind = EntityTypeKind.Int32,
                    Nullable = false,
                    IsSystem = true
                });
                entityBuilder.DefineProperty("fldAIId", new EntityPropertyAttribute
                {
                    TypeKind = EntityTypeKind.Int32,
                    Nullable = true,
                    IsSystem = true
                });
                entityBuilder.DefineProperty("fldMasterIWfId", new EntityPropertyAttribute
                {
                    TypeKind = EntityTypeKind.Int32,
                    Nullable = true,
                    IsSystem = true
                });

                // The same arguments as the else branch, except that the name and table come from
                // the new definitions rather than from the existing query.
                CurrentTableEntityEditor.SetProperties(defaultQueryName, true, false, tableName, null);
            }
            else
            {
                // The count above is non-zero here, so FirstOrDefault returns a query; its
                // DataSource goes where the other branch passes the table name.
                var query = builder.Container.Queries.FirstOrDefault();
                CurrentTableEntityEditor.SetProperties(query.Name, true, false, query.DataSource, null);
            }
        }

        /// <summary>
        /// Points each entity model component control at this component's DataModel property by
        /// appending "&amp;property=DataModel" to the host's component query.
        /// </summary>
        protected void OnEntityModelComponentControlLoad(object sender, EventArgs e)
        {
            ((IEntityModelComponentControl)sender).DataModelQuery = Host.ComponentQuery + "&property=DataModel";
        }

        #endregion
    }
}
