using System;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Xml;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Design.Web.UI.Extensions;
using SelleZo.Sequence.Design.Web.UI.Extensions.DataModel;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Activities.DataModel
{
    /// <summary>
    /// Wizard for an activity's data model. The edited model travels between requests as a
    /// serialized hidden form field rather than in view state.
    /// </summary>
    public class DataModelActivityWizard : ComponentDesignerWizardView<IEntityBoundActivity>, IDataModel
    {
        #region Fields

        /// <summary>
        /// Private member for <see cref="DataModel"/> property.
        /// <see cref="About.htm#InternalMemberHelp">See Internal Members section.</see>
        /// </summary>
        private EntityDataModel dataModel;

        /// <summary>
        /// Private member for <see cref="EntityModelFactory"/> property.
        /// <see cref="About.htm#InternalMemberHelp">See Internal Members section.</see>
        /// </summary>
        private DesigntimeEntityModelFactory entityModelFactory;

        protected WizardForm WizardForm;
        protected WizardTemplatedPage ActivityDetailsPage;
        protected WizardTemplatedPage DataModelSettingsPage;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the <see cref="Wizard"/>.
        /// </summary>
        public override WizardForm Wizard
        {
            get { return WizardForm; }
        }

        /// <summary>
        /// Gets the index of the default details page.
        /// </summary>
        /// <returns><c>1</c>.</returns>
        protected override int DefaultDetailsPageIndex
        {
            // Page 1 holds the data source list, which is opened by default.
            get { return 1; }
        }

        /// <summary>
        /// Gets or sets the data model.
        /// </summary>
        /// <value>The data model.</value>
        public EntityDataModel DataModel
        {
            get { return dataModel; }
            set { dataModel = value; }
        }

        public DesigntimeEntityModelFactory EntityModelFactory
        {
            get
            {
                // The factory is created lazily and stays null while DataModel is null.
                EnsureEntityModelFactory();
                return entityModelFactory;
            }
        }

        /// <summary>
        /// Gets the <see cref="ActivityDetails"/> control.
        /// </summary>
        /// <value>The current activity details.</value>
        private ActivityDetails CurrentActivityDetails
        {
            get { return WizardForm.WizardPages[0].FindControl<ActivityDetails>("ActivityDetails"); }
        }

        /// <summary>
        /// Gets the <see cref="Sequence.Design.Web.UI.Extensions.DataModel.DataSourcesList"/> control.
        /// </summary>
        private DataSourcesList CurrentDataSourcesList
        {
            get { return WizardForm.WizardPages[1].FindControl<DataSourcesList>("DataSourcesListControl"); }
        }

        /// <summary>
        /// Gets the <see cref="EntityDataModel"/> as string.
        /// </summary>
        /// <value>The static model string.</value>
        private string DataModelString
        {
            // When a factory exists, its state is written into the model before serializing, so
            // schema edits are kept in the round trip.
            get
            {
                if (entityModelFactory != null)
                {
                    StringBuilder sb = new StringBuilder();
                    using (XmlWriter writer = XmlWriter.Create(sb))
                    {
                        entityModelFactory.WriteTo(writer);
                    }
                    DataModel.EntityModelFragment = sb.ToString();
                }
                return Utils.DataModelSerializer(DataModel);
            }
        }
        #endregion

        #region Helper Properties

        /// <summary>
        /// Gets the name of the entity model client control.
        /// </summary>
        /// <value>The name of the entity model client control.</value>
        protected virtual string EntityModelClientName
        {
            get { return "__EntityModelBuilder"; }
        }

        #endregion

        #region Public Methods
        private void EnsureEntityModelFactory()
        {
            if (entityModelFactory == null && DataModel != null)
            {
                entityModelFactory = new DesigntimeEntityModelFactory(dataModel, Host);
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Called when the <see cref="Control"/> is loaded.
        /// </summary>
        /// <param name="e"><see cref="EventArgs"/> object that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // Clones the model on the first request only. On postbacks, LoadViewState has already
            // restored it from the hidden field.
            if (!IsPostBack)
            {
                IEntityBoundActivity activity = (IEntityBoundActivity)(Host.Designer.Component);
                DataModel = (EntityDataModel)activity.DataModel.Clone(true);
            }

            // Runs on every request so the list always points at the current model and factory.
            CurrentDataSourcesList.DataModel = DataModel;
            CurrentDataSourcesList.EntityModelFactory = this.EntityModelFactory;
        }

        /// <summary>
        /// Called when this instance is pre rendered.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> object that contains event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            if (!IsPostBack)
            {
                // The imports button only works for namespaces with the "wf" scheme, compared
                // without regard to case. For any other scheme, or a null namespace, the button is
                // hidden.
                WizardButton btn = WizardForm.WizardPages[1].FindControl<WizardButton>("ManageImportsButton");
                EntityNamespace entityModelNamespace = (EntityNamespace)((IEntityBoundActivity)(Host.Designer.Component)).DataModel.EntityModelNamespace;
                if (entityModelNamespace != null &&
                    string.Compare(entityModelNamespace.Scheme, "wf", StringComparison.OrdinalIgnoreCase) == 0)
                {

                    DataModelOptionsWizardModalDialogOptions openWindowOptions = new DataModelOptionsWizardModalDialogOptions(this, Host.ComponentQuery);
                    openWindowOptions.ClientValueControl = EntityModelClientName;
                    openWindowOptions.QueryString["property"] = "DataModel";


                    btn.OnClientClick = UIExtensions.GetShowModalDialogReference(Page.ClientScript, openWindowOptions);
                }
                else
                {
                    btn.Visible = false;
                }
            }
            base.OnPreRender(e);
        }

        /// <summary>
        /// When overridden in a derived class, restores view-state information from a previous request that was saved with the SaveViewState method.
        /// </summary>
        /// <param name="savedState">An object that represents the control state to restore.</param>
        protected override void LoadViewState(object savedState)
        {
            // The view state is an array whose element 0 is the base state. It must stay in step
            // with SaveViewState.
            object[] savedStateArray = (object[])savedState;

            base.LoadViewState(savedStateArray[0]);

            // The model is read from the hidden field that the startup script filled on the
            // previous render.
            string serializedString = Page.Request.Form[EntityModelClientName];

            LoadStateFromString(serializedString);
        }

        /// <summary>
        /// When overridden in a derived class, saves any server control view-state changes that have occurred since the time the page was posted back to the server.
        /// </summary>
        /// <returns>
        /// Returns the server control's current view state. If there is no view state associated with the control, it returns null.
        /// </returns>
        protected override object SaveViewState()
        {
            // The model is serialized at render time and injected as a startup script that creates
            // the hidden field when missing and sets its value. The asynchronous ScriptManager
            // path is needed for partial postbacks.
            string dataModelString = DataModelString;

            string clientScript =
                "if ($(\"#" + EntityModelClientName + "\").length == 0) {\r\n" +
                "    $(\"form\").append(\"<input type='hidden' name='" + EntityModelClientName + "' id='" + EntityModelClientName + "' />\");\r\n" +
                "}\r\n" +
                "$(\"#" + EntityModelClientName + "\").val(" + JsUtil.EncloseJsValueString(dataModelString) + ");\r\n";

            if (ScriptManager.GetCurrent(Page) != null)
            {
                ScriptManager.RegisterStartupScript(
                    Page,
                    typeof(System.Web.UI.Page),
                    "EntityModelStateScript",
                    clientScript,
                    true);
            }
            else
            {
                Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page),
                    "EntityModelStateScript",
                    clientScript,
                    true);
            }

            return new object[]
            {
                base.SaveViewState()
            };
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Loads the model data from string.
        /// </summary>
        /// <param name="state">The state.</param>
        private void LoadStateFromString(string state)
        {
            // A missing or empty field leaves the current model as it is.
            if (state != null && state.Length > 0)
            {
                dataModel = Utils.DataModelDeserializer(state);
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Writes back only when a factory exists, which means a model was loaded. The activity's
        /// data sources are replaced by those of the edited copy.
        /// </summary>
        public override void SaveTo(IEntityBoundActivity activity)
        {
            base.SaveTo(activity);

            if (EntityModelFactory != null)
            {
                EntityDataModel model = activity.DataModel;

                model.DataSources.Clear();

                foreach (DataSourceDefinition dataSource in DataModel.DataSources)
                {
                    model.DataSources.Add(dataSource);
                }

                StringBuilder sb = new StringBuilder();
                using (XmlWriter writer = XmlWriter.Create(sb))
                {
                    EntityModelFactory.WriteTo(writer);
                }
                model.EntityModelFragment = sb.ToString();

                Host.CurrentEditContext.SubmitChangesOptions.ApplyDataTableChanges = true;
            }
        }
        #endregion

        /// <summary>
        /// Handles the OnLoad event of the dataSourcesListUserControl control - sets the DataModelQuery and DataModelScript.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        protected void OnDataSourcesListControlLoad(object sender, EventArgs e)
        {
            (sender as DataSourcesList).DataModelQuery = Host.ComponentQuery + "&property=DataModel";
        }
    }
}
