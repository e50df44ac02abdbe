/*
 * Code-behind for the listener activity's details page, which keeps an editable list of SharePoint
 * connections in a DataSet held in ViewState. On the first render the table is built from the
 * activity, and each row holds display columns plus a Base64 BinaryFormatter blob of
 * SharePointListenerConnectionOptions. A modal dialog writes a serialized options blob into the
 * hidden field, and the Add or Edit postback merges it into the table by Id. SaveTo deactivates
 * the event receivers of the activity's current connections through the metadata web service,
 * rebuilds the connections from the rows, and activates a receiver for each one.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Activities.SharePoint;
using SelleZo.Sequence.Activities.SharePoint.SharePoint2007;
using SelleZo.Sequence.Localization;
using SelleZo.Sequence.Design.Web.UI.Messaging;
using System.Collections.Generic;
using System.Web.Services.Description;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;


namespace SelleZo.Sequence.Design.Web.UI.Activities.SharePointListener
{
    public class SharePointListenerActivityDetails : ActivityDesignerView
    {
        protected HiddenField SharePointListenerConnectionDataHiddenField;
        protected GridView SPSConnectionsGridView;
        protected LinkButton AddConnectionButton;
        protected CheckBox BlockingCheckBox;
        protected CheckBox MessageCheckBox;
        protected Button OpenMessageButton;

        /// <summary>
        /// Held in ViewState so the edited table survives postbacks; it stays null until the first
        /// render with Initialized false runs GetConnections.
        /// </summary>
        protected DataSet Connections
        {
            get { return ViewState.Get<DataSet>("Connections"); }
            set { ViewState.Set("Connections", value); }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Event wiring done in code is not persisted, so the handler is attached on every
            // load, before the postback's click event is raised.
            AddConnectionButton.Click += new EventHandler(OnConnectionStringButtonClick);
        }

        protected override void OnPreRender(EventArgs e)
        {
            var activity = (SharePointListenerActivity) Host.WorkflowElement;

            this.RegisterControlOnClient(MessageCheckBox);
            this.RegisterControlOnClient(OpenMessageButton);

            #region Add connection
            this.RegisterControlOnClient(SharePointListenerConnectionDataHiddenField);
            SharePointListenerConnectionWizardOptions options = new SharePointListenerConnectionWizardOptions(this);
            options.IsNew = true;
            options.ActivityId = activity.Id;
            options.WorkflowId = activity.Workflow.Id;
            // When the dialog returns a value, the callback stores it in the hidden field and
            // returns true; when it returns undefined, the callback returns false and leaves the
            // field unchanged.
            options.ClientCallback = "function(val) { if (val != undefined) { SharePointListenerConnectionDataHiddenField.value = val; return true; } else { return false; } }";
            #endregion

            MessageCheckBox.Attributes.Add("onclick", "OnMessageCheckBoxClick()");
            OpenMessageButton.OnClientClick = Page.ClientScript.GetOpenWindowReference(new MessageActivityOpenWindowOptions(activity, this));

            // The activity's state is read only on the first render; later renders keep the posted
            // checkbox values and only sync the open-message button.
            if (!Initialized)
            {
                if (!activity.Message.Enabled)
                    OpenMessageButton.Attributes.Add("disabled", "disabled");
                else
                    MessageCheckBox.Checked = true;

                BlockingCheckBox.Checked = activity.IsBlocking;
                Connections = GetConnections(activity);
                // A new connection's dialog is seeded with the activity-level SourceSchema when
                // connections already exist, otherwise with an empty string.
                options.Object = activity.Connections.Count > 0 ? activity.SourceSchema : string.Empty;
                Initialized = true;
            }
            else
            {
                if (!MessageCheckBox.Checked)
                    OpenMessageButton.Attributes.Add("disabled", "disabled");
                else
                    OpenMessageButton.Attributes.Remove("disabled");
            }

            // The dialog reference is built after options.Object may have been set above, so the
            // seeded schema is included.
            AddConnectionButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(options);
            InitGrid();

            base.OnPreRender(e);
        }

        /// <summary>
        /// Applies the blob that the dialog left in the hidden field. An empty value does nothing.
        /// An Id of Guid.Empty adds a row; any other Id updates the row whose id string matches. If
        /// no row matches, nothing changes.
        /// </summary>
        private void OnConnectionStringButtonClick(object sender, EventArgs e)
        {
            string value = SharePointListenerConnectionDataHiddenField.Value;
            if (!String.IsNullOrEmpty(value))
            {
                try
                {
                    using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(value)))
                    {
                        BinaryFormatter formatter = new BinaryFormatter();
                        // Deserialization uses the wizard's ConnectionOptionsBinder to resolve the
                        // type.
                        formatter.Binder = new SharePointListenerConnectionWizard.ConnectionOptionsBinder();
                        SharePointListenerConnectionOptions options = (SharePointListenerConnectionOptions)formatter.Deserialize(stream);

                        // For a new connection, the row gets a fresh Guid G. The options are
                        // re-serialized with Id set to G, so the stored blob carries its own id. A
                        // later edit returns a blob with Id G, which matches this row in the else
                        // branch.
                        if (options.Id == Guid.Empty)
                        {
                            DataRow row = Connections.Tables["SharePointConnections"].NewRow();
                            row["eventType"] = options.EventType;
                            row["url"] = options.ListLocation;
                            row["id"] = Guid.NewGuid();
                            row["schema"] = options.SourceSchema;
                            options.Id = new Guid(row["id"].ToString());
                            using (MemoryStream oStream = new MemoryStream())
                            {
                                BinaryFormatter oFormatter = new BinaryFormatter();
                                oFormatter.Serialize(oStream, options);
                                oStream.Flush();
                                oStream.Position = 0L;
                                row["object"] = Convert.ToBase64String(oStream.ToArray());
                            }

                            Connections.Tables["SharePointConnections"].Rows.Add(row);
                        }
                        else
                        {
                            foreach (DataRow row in Connections.Tables["SharePointConnections"].Rows)
                            {
                                if (row["id"].ToString() == options.Id.ToString())
                                {
                                    row["eventType"] = options.EventType;
                                    row["url"] = options.ListLocation;
                                    // On update, the posted blob is stored as it arrived, since it
                                    // already carries the row's id.
                                    row["object"] = value;
                                    row["schema"] = options.SourceSchema;
                                    break;
                                }
                            }
                        }

                        SPSConnectionsGridView.DataBind();
                    }
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Rebound on every render so the grid reflects any add, edit or delete made during the
        /// postback.
        /// </summary>
        private void InitGrid()
        {
            SPSConnectionsGridView.DataSource = Connections;
            SPSConnectionsGridView.DataBind();
        }

        /// <summary>
        /// Deactivation runs first, using each old connection's Url and Id while they still exist;
        /// Clear then drops them. An exception from any web-service call propagates, and the steps
        /// before it have already taken effect.
        /// </summary>
        public override void SaveTo(Activity workflowElement)
        {
            SharePointListenerActivity activity = (SharePointListenerActivity)workflowElement;

            foreach (SharePointConnection connection in activity.Connections)
            {
                SharePointMetadataReaderClient metadataclient = new SharePointMetadataReaderClient();
                metadataclient.Url = connection.WebServiceUrl;
                metadataclient.UseDefaultCredentials = true;
                metadataclient.DeactivateListEventReceiver(connection.Url, connection.Id);
            }

            activity.Connections.Clear();

            foreach (DataRow row in Connections.Tables["SharePointConnections"].Rows)
            {
                // A connection is created for every row, but it is added and its receiver
                // activated only when the blob deserializes to non-null.
                SharePointConnection connection = activity.CreateConnection();
                using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(row["object"].ToString())))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    SharePointListenerConnectionOptions options = (SharePointListenerConnectionOptions)formatter.Deserialize(stream);
                    if (options != null)
                    {
                        // SourceSchema is overwritten on each row, so the last row's schema wins.
                        // For example, rows with schemas A then B leave B.
                        activity.SourceSchema = options.SourceSchema;
                        connection.WebServiceUrl = options.WebServiceLocation;
                        connection.Url = options.ListLocation;
                        connection.EventType = options.EventType;
                        connection.Enabled = options.Enabled;
                        connection.Synchronization = options.Synchronization;
                        // An empty-string condition is stored as null. A null condition leaves the
                        // connection's Condition as CreateConnection set it.
                        if (options.Condition != null)
                            connection.Condition = options.Condition.ToString() == string.Empty ? null : options.Condition;
                        connection.SourceGuid = options.Source;
                        connection.WebGuid = options.Web;
                        connection.SiteGuid = options.Site;
                        connection.Id = options.Id;

                        activity.Connections.Add(connection);
                        SharePointMetadataReaderClient metadataclient = new SharePointMetadataReaderClient();
                        metadataclient.Url = options.WebServiceLocation;
                        metadataclient.UseDefaultCredentials = true;
                        // The event type is passed to the service as its integer value, and the id
                        // is the one carried in the row's blob.
                        metadataclient.ActivateListEventReceiver(options.ListLocation, (int)options.EventType, options.Id);
                    }
                }
            }

            activity.IsBlocking = this.BlockingCheckBox.Checked;
            activity.Message.Enabled = this.MessageCheckBox.Checked;

            base.SaveTo(workflowElement);
        }

        /// <summary>
        /// Builds a table with five untyped columns. Each connection gets a newly generated Guid
        /// that serves as both the row id and its blob's Id, instead of connection.Id, so the ids
        /// change on every initial load. The schema comes from the activity-level SourceSchema.
        /// With no connections, the table has its columns but no rows.
        /// </summary>
        private DataSet GetConnections(SharePointListenerActivity activity)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add("SharePointConnections");
            ds.Tables["SharePointConnections"].Columns.Add("eventType");
            ds.Tables["SharePointConnections"].Columns.Add("url");
            ds.Tables["SharePointConnections"].Columns.Add("id");
            ds.Tables["SharePointConnections"].Columns.Add("schema");
            ds.Tables["SharePointConnections"].Columns.Add("object");

            if (activity.Connections.Count > 0)
            {
                foreach (SharePointConnection connection in activity.Connections)
                {
                    DataRow row = ds.Tables["SharePointConnections"].NewRow();
                    row["eventType"] = connection.EventType;
                    row["url"] = connection.Url;
                    row["id"] = Guid.NewGuid();
                    row["schema"] = activity.SourceSchema;

                    SharePointListenerConnectionOptions options = new SharePointListenerConnectionOptions();
                    options.SourceSchema = activity.SourceSchema;
                    options.WebServiceLocation = connection.WebServiceUrl;
                    options.ListLocation = connection.Url;
                    options.EventType = connection.EventType;
                    options.Enabled = connection.Enabled;
                    options.Synchronization = connection.Synchronization;
                    options.Condition = connection.Condition;
                    options.Source = connection.SourceGuid;
                    options.Web = connection.WebGuid;
                    options.Site = connection.SiteGuid;
                    options.Id = new Guid(row["id"].ToString());

                    using (MemoryStream stream = new MemoryStream())
                    {
                        BinaryFormatter formatter = new BinaryFormatter();
                        formatter.Serialize(stream, options);
                        stream.Flush();
                        stream.Position = 0L;
                        row["object"] = Convert.ToBase64String(stream.ToArray());
                    }

                    ds.Tables["SharePointConnections"].Rows.Add(row);
                }
            }
            return ds;
        }

        /// <summary>
        /// Runs for each grid row, including when the grid is recreated on postback. For data rows
        /// it wires the Edit button to open the dialog with that row's blob (IsNew false).
        /// e.Row.RowIndex indexes the DataTable directly, so grid rows must stay in table order.
        /// </summary>
        protected void SPSConnectionsGridViewRowCreated(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType != DataControlRowType.DataRow)
                return;

            Label eventsLabel = (Label)e.Row.FindControl("EventsLabel");
            Button EditButton = (Button)e.Row.FindControl("EditButton");

            DataRow row = Connections.Tables["SharePointConnections"].Rows[e.Row.RowIndex];

            SharePointListenerActivity activity = (SharePointListenerActivity)Host.WorkflowElement;

            SharePointListenerConnectionWizardOptions options = new SharePointListenerConnectionWizardOptions(this);
            options.IsNew = false;
            options.ActivityId = activity.Id;
            options.WorkflowId = activity.Workflow.Id;
            options.Object = row["object"].ToString();
            options.ClientCallback = "function(val) { if (val != undefined) { SharePointListenerConnectionDataHiddenField.value = val; return true; } else { return false; } }";
            EditButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(options);
            // Attaching here lets the Edit button's click reach the same handler the Add button
            // uses, which then updates by Id.
            EditButton.Click += new EventHandler(OnConnectionStringButtonClick);
            eventsLabel.Text = row["eventType"].ToString();
        }

        protected void DeleteConnection(object sender, EventArgs e)
        {
            // The button's parent is the cell and the cell's parent is the GridViewRow, whose
            // index selects the table row to remove. The activity is unchanged until SaveTo runs.
            int rowIndex = ((GridViewRow)((ImageButton)sender).Parent.Parent).RowIndex;
            DataRow row = Connections.Tables["SharePointConnections"].Rows[rowIndex];
            Connections.Tables["SharePointConnections"].Rows.Remove(row);
            SPSConnectionsGridView.DataBind();
        }
    }
}
