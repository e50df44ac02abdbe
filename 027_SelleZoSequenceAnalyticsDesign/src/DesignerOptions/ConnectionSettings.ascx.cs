/*
 * Lets the user pick default SSRS and SharePoint connections. Each connection is held as an Id in
 * a hidden field, with its name shown in a text box. On the first pre-render, tracked by the
 * Initialized view-state flag, both pairs are filled from the current defaults. Each open button
 * launches a modal connection wizard on the client that writes the chosen Id into its hidden
 * field; the postback then refreshes the displayed name from that Id. Save is called by the
 * hosting page and makes every Id that parses as a Guid the new default.
 */
namespace SelleZo.Sequence.Analytics.Design.DesignerOptions
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Web.Security;
    using System.Web.UI;
    using SelleZo.Rad.Web.UI;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Utility;
    using WebConfiguration;

    [SuppressMessage("Microsoft.Maintainability", "CA1506")]
    public partial class ConnectionSettings : SequenceUserControl
    {
        /// <summary>
        /// Kept in view state so the defaults load only once, and choices made later in the dialog
        /// aren't overwritten on postback.
        /// </summary>
        bool Initialized
        {
            get { return ViewState.Get<bool>("Initialized"); }
            set { ViewState.Set("Initialized", value); }
        }

        internal void Save()
        {
            // save default Ssrs connection
            Guid ssrsConnectionId;
            // An empty or non-Guid value skips the call, so the stored default stays unchanged.
            if (GuidUtil.TryParse(SsrsConnectionIdHidden.Value, out ssrsConnectionId))
            {
                SsrsConnectionDefinition.SetDefaultConnection(ssrsConnectionId, this);
            }

            // save default SharePoint connection
            Guid sharepointConnectionId;
            if (GuidUtil.TryParse(SharepointConnectionIdHidden.Value, out sharepointConnectionId))
            {
                SharepointConnectionDefinition.SetDefaultConnection(sharepointConnectionId, this);
            }
        }

        /// <summary>
        /// Handlers are attached on every load because event wiring doesn't persist between
        /// requests.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            OpenReportingServiceConnectionsButton.Click += OnOpenReportingServiceConnectionsButtonClick;
            OpenSharepointConnectionsButton.Click += OnOpenSharepointConnectionsButtonClick;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Runs before the client-click wiring below, so the hidden fields already hold the
            // current default Ids when the dialogs are set up.
            if (!Initialized)
            {
                // initialize ssrs connection controls
                SsrsConnectionDefinition current = SsrsConnectionDefinition.GetDefaultConnection(this);
                if (current != null)
                {
                    SsrsConnectionIdHidden.Value = current.Id.ToString();
                    SsrsConnectionNameTextBox.Text = current.Name;
                }

                // initialize sharepoint connection controls
                SharepointConnectionDefinition currentSharepointConnection = SharepointConnectionDefinition.GetDefaultConnection(this);
                if (currentSharepointConnection != null)
                {
                    SharepointConnectionIdHidden.Value = currentSharepointConnection.Id.ToString();
                    SharepointConnectionNameTextBox.Text = currentSharepointConnection.Name;
                }

                Initialized = true;
            }

            // ClientValueControl passes the hidden field's client id, which is where the wizard
            // writes the selected connection Id.
            var ssrsOptions = new SsrsConnectionsWizardOptions(this)
            {
                ClientValueControl = SsrsConnectionIdHidden.ClientID
            };
            OpenReportingServiceConnectionsButton.OnClientClick =
                UIExtensions.GetShowModalDialogReference(ScriptManager.GetCurrent(Page), ssrsOptions);

            var sharepointOptions = new SharepointConnectionsWizardOptions(this)
            {
                ClientValueControl = SharepointConnectionIdHidden.ClientID
            };
            OpenSharepointConnectionsButton.OnClientClick =
                UIExtensions.GetShowModalDialogReference(ScriptManager.GetCurrent(Page), sharepointOptions);
        }

        void OnOpenReportingServiceConnectionsButtonClick(object sender, EventArgs e)
        {
            // Unlike Save, new Guid here throws on a non-empty value that isn't a Guid. An empty
            // value leaves both controls untouched.
            if (!string.IsNullOrEmpty(SsrsConnectionIdHidden.Value))
            {
                Guid connectionId = new Guid(SsrsConnectionIdHidden.Value);
                SsrsConnectionDefinition currentConnection = SsrsConnectionDefinition.GetConnection(connectionId, this);
                SsrsConnectionNameTextBox.Text = currentConnection.Name;
                SsrsConnectionIdHidden.Value = connectionId.ToString();
            }
        }

        /// <summary>
        /// Mirrors the SSRS handler: it looks up the SharePoint connection by the Id in the hidden
        /// field and shows its name.
        /// </summary>
        void OnOpenSharepointConnectionsButtonClick(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(SharepointConnectionIdHidden.Value))
            {
                Guid connectionName = new Guid(SharepointConnectionIdHidden.Value);
                SharepointConnectionDefinition currentConnection = SharepointConnectionDefinition.GetConnection(connectionName, this);
                SharepointConnectionNameTextBox.Text = currentConnection.Name;
                SharepointConnectionIdHidden.Value = connectionName.ToString();
            }
        }
    }
}
