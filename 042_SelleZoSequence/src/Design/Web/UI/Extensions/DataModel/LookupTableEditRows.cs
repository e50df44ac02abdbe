/*
 * Shows the lookup-table queries of the designer's entity model builder as a list of links, and
 * enables an edit button that opens a row-editing window for the query the user picks. On each
 * pre-render the list is rebound from the builder in EntityModelFactory. Each bound row gets its
 * link text, its path as the command argument, and a highlight if it matches the stored selection.
 * Clicking a link stores that path in view state, so the selection survives postbacks.
 * SetButtonsAction then rereads the path, resolves the query's table and the user's permission on
 * it, and wires the button only when some access is granted.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Design.Utils;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    public class LookupTableEditRows : ComponentDesignerView<Object>
    {
        /// <summary>
        /// Filled on first use by the EntityDataModelService getter and null until then.
        /// </summary>
        private IEntityDataModelService entityDataModelService;
        private IAuthorizationService authorizationService;

        protected UpdatePanel DataSourceUpdatePanel;
        protected ListView lookupTableListView;
        protected Button EditButton;

        /// <summary>
        /// Gets the data model service from the workflow runtime engine once and reuses it for the
        /// life of this control instance.
        /// </summary>
        private IEntityDataModelService EntityDataModelService
        {
            get
            {
                if (entityDataModelService == null)
                    entityDataModelService =
                    SelleZo.Sequence.Runtime.WorkflowRuntime.Engine
                    .GetService<IEntityDataModelService>();
                return entityDataModelService;
            }
        }
        public EntityDataModel DataModel { get; set; }
        /// <summary>
        /// Supplies the builder whose query references fill the list; it must be set before
        /// pre-render, because PupluateLookupTableList reads it.
        /// </summary>
        public DesigntimeEntityModelFactory EntityModelFactory { get; set; }

        #region Public methods

        /// <summary>
        /// Click handlers run before pre-render, so both the list highlight and the button already
        /// reflect a selection made in this same postback.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            PupluateLookupTableList();
            SetButtonsAction();
        }

        #endregion
        #region Private methods


        /// <summary>
        /// Runs once per bound row; only data items carry a query reference, so other item types
        /// are skipped.
        /// </summary>
        protected void OnLookupTableDataBound(object sender, ListViewItemEventArgs e)
        {
            if (e.Item.ItemType == ListViewItemType.DataItem)
            {
                ListViewDataItem ldi = e.Item as ListViewDataItem;
                LinkButton link = e.Item.FindControl<LinkButton>("queryNameLink");
                HtmlTableCell tableCell = e.Item.FindControl<HtmlTableCell>("tableCell");
                EntityQueryReferenceBuilder queryRef = ldi.DataItem as Sequence.Data.Modeling.Emit.EntityQueryReferenceBuilder;
                // The reference path's Container is read as an entity name so the link can show
                // the query name followed by its namespace in parentheses.
                EntityNamespace path = (EntityNamespace)queryRef.ReferencePath;

                EntityName name = new EntityName(path.Container);
                link.Text = queryRef.Name + " (" + name.Namespace + ")";
                // The full path string becomes the command argument, which OnLookupTableClick
                // stores and SetButtonsAction later parses.
                link.CommandArgument = path.ToString();

                if (SelectedQuery != null)
                {
                    // Compared as strings, so the row is highlighted only when the stored
                    // selection equals this path's ToString output exactly.
                    if (path.ToString() == SelectedQuery.ToString())
                    {
                        tableCell.Attributes.Add("class", "selected");
                    }
                }
            }
        }

        /// <summary>
        /// Only records the selection; the highlight and the edit button are updated in the
        /// pre-render that follows.
        /// </summary>
        protected void OnLookupTableClick(object sender, EventArgs e)
        {
            SelectedQuery = ((LinkButton)sender).CommandArgument;
        }

        /// <summary>
        /// Starts with the button disabled and enables it only when each check passes: a selection
        /// exists, its path is in the system or user namespace, its data model and default entity
        /// model resolve, the query maps to a non-empty table id, and the user has some access.
        /// </summary>
        private void SetButtonsAction()
        {
            // The open-window script block is registered on every pre-render, even when the button
            // ends up disabled.
            Page.ClientScript.RegisterOpenWindowScriptBlock(this);
            EditButton.Enabled = false;
            if (!string.IsNullOrEmpty(SelectedQuery))
            {
                EntityNamespace selectedPath = new EntityNamespace(SelectedQuery);
                if (selectedPath != null)
                {
                    if (selectedPath.IsSystemNamespace() || selectedPath.IsUserNamespace())
                    {
                        // The same selection string is reread as an entity name so its Namespace
                        // can select the data model.
                        EntityName queryPath = (EntityName)selectedPath.ToString();
                        // get the table ID
                        EntityDataModel model = EntityDataModelService.
                            GetDataModel(queryPath.Namespace);

                        if (model != null)
                        {
                            EntityModel entityModel = model.GetDefaultEntityModel();
                            if (entityModel != null)
                            {
                                Guid tableId = entityModel.GetQuery(queryPath).GetTableId();
                                if (!tableId.Equals(Guid.Empty))
                                {
                                    TablePermissionAccess accessPermission = TablePermissionAccess.None;
                                    // Administrators get write access everywhere, and developers
                                    // get it in user namespaces; everyone else gets whatever the
                                    // authorization service grants for this table id.
                                    if (CurrentUser.IsAdministrator ||
                                        (selectedPath.IsUserNamespace() && CurrentUser.IsDeveloper))
                                    {
                                        accessPermission = TablePermissionAccess.Write;
                                    }
                                    else
                                    {
                                        accessPermission = AuthorizationService.GetTablePermission(CurrentUser.UserId, tableId);
                                    }

                                    // Any access level other than None enables the button, and the
                                    // opened page receives the query path in its query string.
                                    if (accessPermission != TablePermissionAccess.None)
                                    {
                                        OpenWindowOptions options = new OpenWindowOptions(this, "queryPath=" + queryPath);
                                        options.Url = "~/Web/UI/Tables/QueryDataView.aspx";
                                        // Sets up the client-side handler to open an 800 by 600
                                        // modal window with no bars, scrolling but not resizable.
                                        options.CancelPostBack = true;
                                        options.Width = Unit.Pixel(800);
                                        options.Height = Unit.Pixel(600);
                                        options.ShowStatusBar = false;
                                        options.ShowTitleBar = false;
                                        options.ShowLocation = false;
                                        options.ShowDirectories = false;
                                        options.ShowToolBar = false;
                                        options.Scrollable = true;
                                        options.Resizable = false;
                                        options.UsingModalOpener = true;
                                        EditButton.OnClientClick = Page.ClientScript.GetOpenWindowReference(options);
                                        EditButton.Enabled = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolved lazily from the runtime engine in the same way as EntityDataModelService, but
        /// exposed publicly.
        /// </summary>
        public IAuthorizationService AuthorizationService
        {
            get
            {
                if (authorizationService == null)
                {
                    authorizationService = WorkflowRuntime.Engine.GetService<IAuthorizationService>();

                }
                return authorizationService;
            }
        }

        /// <summary>
        /// Holds the chosen query's path string in view state; null or empty means nothing is
        /// selected, and the edit button then stays disabled.
        /// </summary>
        private string SelectedQuery
        {
            get
            {
                return ViewState.Get<string>("SelectedQuery");
            }
            set
            {
                ViewState.Set<string>("SelectedQuery", value);
            }
        }


        #endregion
        #region Overriden

        /// <summary>
        /// Writes nothing back to the component.
        /// </summary>
        public override void SaveTo(Object component)
        {
        }

        /// <summary>
        /// Keeps only references of the lookup-table kind and sorts them by name, so the list order
        /// does not depend on the order in which the queries were defined.
        /// </summary>
        private void PupluateLookupTableList()
        {
            EntityModelBuilder builder = EntityModelFactory.Builder;
            lookupTableListView.DataSource = builder.Container.QueryReferences
                .Where(q => q.TypeKind == EntityQueryTypeKind.LookupTable)
                .OrderBy(q => q.Name);
            lookupTableListView.DataBind();
        }
        #endregion
    }

}
