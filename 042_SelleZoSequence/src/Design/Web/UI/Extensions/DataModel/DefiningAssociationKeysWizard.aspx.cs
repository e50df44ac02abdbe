/*
 * Wizard page that edits the key mapping of one association in an entity data model. On the first
 * request it reads the query and property names from the URL through DataSourcesOptions and
 * deserializes the data model. The names go into ViewState so later postbacks keep them. On every
 * load it resolves the entity type from the query, finds the association named by the property,
 * and configures the DefiningAssociationKeys control. OK validates the page, saves the keys into
 * the entity type, and returns the serialized model to the opener before closing. Cancel only
 * closes.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence._Internal;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    public class DefiningAssociationKeysWizard : DataModelBasePage, IComponentWizardView, IComponentDesignerView
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage DefiningAssociationKeysPage;

        /// <summary>
        /// Both are false because the page attaches its own OK and Cancel handlers in OnLoad.
        /// </summary>
        public bool AutoAttachSaveEvents { get { return false; } }
        public bool AutoAttachCancelEvents { get { return false; } }

        public WizardForm Wizard { get { return this.WizardForm; } }

        public override WebDesignerWindowType WindowType
        {
            get
            {
                return WebDesignerWindowType.WizardWindow;
            }
        }

        protected override bool HostRequired { get { return true; } }

        /// <summary>
        /// Kept in ViewState because OnLoad reads the URL only on the first request; on postbacks
        /// these names come from here.
        /// </summary>
        protected string QueryName
        {
            get { return ViewState.Get<string>("QueryName"); }
            set { ViewState.Set<string>("QueryName", value); }
        }
        protected string PropertyName
        {
            get { return ViewState.Get<string>("PropertyName"); }
            set { ViewState.Set<string>("PropertyName", value); }
        }

        protected string AssociationQueryName
        {
            get { return ViewState.Get<string>("AssociationQueryName"); }
            set { ViewState.Set<string>("AssociationQueryName", value); }
        }

        protected DefiningAssociationKeys EditorAssociationKeys
        {
            get { return this.DefiningAssociationKeysPage.FindControl<DefiningAssociationKeys>("DefiningAssociationKeysControl"); }
        }

        #region EntityQueryBuilder
        /// <summary>
        /// Reads through to the factory's Builder on each access instead of caching it.
        /// </summary>
        private EntityModelBuilder EntityModel
        {
            get { return EntityModelFactory.Builder; }
            set { }
        }

        private EntityQueryBuilder entityQuery;

        /// <summary>
        /// Resolved lazily and cached only in a field for the current request, so each postback
        /// looks it up again. It stays null while QueryName is empty.
        /// </summary>
        private EntityQueryBuilder EntityQuery
        {
            get
            {
                if (entityQuery == null && !string.IsNullOrEmpty(QueryName))
                {
                    entityQuery = EntityModel.Container.GetQuery(QueryName);
                }

                return entityQuery;
            }
        }


        private EntityTypeBuilder entityType;
        /// <summary>
        /// Looks up the entity by the query's ElementType; it is null whenever EntityQuery is null.
        /// </summary>
        private EntityTypeBuilder EntityType
        {
            get
            {
                if (entityType == null && EntityQuery != null)
                {
                    entityType = EntityModel.Container.GetEntity(this.EntityQuery.ElementType);
                }

                return entityType;
            }
        }
        #endregion

        private IEntityDataModelService DataModelService
        {
            get { return GetService<IEntityDataModelService>(); }
        }

        /// <summary>
        /// The names must be in ViewState before the association lookup below. Event handlers are
        /// attached on every load because subscriptions do not carry over between requests.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!IsPostBack)
            {
                var dataSourcesArgs = new DataSourcesOptions(this, Request.Url.Query);

                QueryName = dataSourcesArgs.QueryName;
                PropertyName = dataSourcesArgs.PropertyName;

                DataModel = Utils.DataModelDeserializer(dataSourcesArgs.Object);
            }

            // Needs QueryName to resolve to a query and PropertyName to name an association on its
            // entity; otherwise EntityType or the association is null and the dereference throws.
            var association = EntityType.GetAssociation(PropertyName);

            // The editor control is configured again on every request, since none of these
            // assignments are kept by this page between requests.
            EditorAssociationKeys.DataModel = DataModel;
            EditorAssociationKeys.EntityModelFactory = EntityModelFactory;
            EditorAssociationKeys.PropertyName = PropertyName;
            EditorAssociationKeys.QueryName = QueryName;

            EditorAssociationKeys.AssociationQueryName = association.RelatedEntityQuery;


            WizardForm.OkButtonClick += OnOkButtonClick;
            WizardForm.CancelButtonClick += OnCancelButtonClick;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The title is built at render time from the related query, e.g. "Define Association
            // for Query Orders".
            var association = EntityType.GetAssociation(PropertyName);

            DefiningAssociationKeysPage.Title = "Define Association for Query " + association.RelatedEntityQuery;

            base.Render(writer);
        }

        protected void OnCancelButtonClick(object sender, EventArgs e)
        {
            // Closes the dialog without setting window.returnValue, so nothing is handed back.
            var script = "top.closeDialog(window);";

            // When an AJAX ScriptManager is on the page, the script is registered through it so it
            // also runs after partial postbacks; otherwise the classic ClientScript is used.
            if (ScriptManager.GetCurrent(Page) != null)
                ScriptManager.RegisterClientScriptBlock(this, GetType(), "close", script, true);
            else
                Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "close", script, true);
        }

        protected void OnOkButtonClick(object sender, EventArgs e)
        {
            // Stops when any validator fails, which leaves the dialog open with its messages.
            if (!Page.IsValid)
                return;

            EditorAssociationKeys.SaveTo(this.EntityType);

            // The keys are saved first, so DataModelString carries them. It is then quoted as a
            // JavaScript string and passed back as the dialog's return value.
            var script = String.Format("window.returnValue = {0}; top.closeDialog(window);", this.DataModelString.EncloseJsValueString());
            
            if (ScriptManager.GetCurrent(Page) != null)
                ScriptManager.RegisterClientScriptBlock(this, GetType(), "close", script, true);
            else
                Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "close", script, true);
        }

        public void SaveTo(object component)
        {

        }
    }
}
