/*
 * Provides the shared server-side logic for grid-based role-assignment editors: subclasses supply
 * the grid and the data source type, and this base keeps the working collection of assignments in
 * view state across postbacks. The collection is filled on demand by raising NeedDataSource with
 * the grid as sender, then reading back whatever the handler assigned to the grid's DataSource.
 * During load it raises RetrieveRuntime to obtain a SharingActivity, which later requests reuse
 * instead of raising the event again. GetChanges, AcceptChanges and UndoChanges let the page read,
 * commit or discard the edits held in that collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Security.AccessControl.Activities;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
    public class BaseRoleAssignmentsControl : SequenceUserControl
    {
        #region Private fields
        
        /// <summary>
        /// Keys into the control's Events list. Static objects give each event one distinct key
        /// shared by all instances, while the handlers themselves are stored per instance.
        /// </summary>
        private static readonly object RoleAssignmentsLoadedEvent = new object();
        private static readonly object NeedDataSourceEvent = new object();
        private static readonly object RetrieveRuntimeEvent = new object();

        /// <summary>
        /// Set from the first runtime argument returned by RetrieveRuntime; once it is non-null,
        /// OnRetrieveRuntime stops raising the event.
        /// </summary>
        protected SharingActivity Activity;

        #endregion

        #region Public properties

        public virtual bool ChildrenAsTriggers { get; set; }

        /// <summary>
        /// Kept in view state under "Data" so that edits survive postbacks, which means the
        /// collection must be storable in view state. Null means the data is not yet loaded or was
        /// discarded by UndoChanges.
        /// </summary>
        internal RoleAssignmentDataCollection RoleAssignments
        {
            get
            {
                return (RoleAssignmentDataCollection)this.ViewState["Data"];
            }
            set
            {
                this.ViewState["Data"] = value;
            }
        }

        public virtual Unit ScrollHeight { get; set; }

        #endregion

        #region Protected properties

        /// <summary>
        /// Supplied by subclasses. EnsureItems reads this grid's DataSource after NeedDataSource,
        /// so a subclass must return a non-null grid.
        /// </summary>
        protected virtual Grid Grid { get; }

        protected virtual RoleAssignmentsDataSourceType DataSourceType { get; }
        
        #endregion

        #region Events

        public event RoleAssignmentsLoadedEventHandler RoleAssignmentsLoaded
        {
            add
            {
                this.Events.AddHandler(RoleAssignmentsLoadedEvent, value);
            }
            remove
            {
                this.Events.RemoveHandler(RoleAssignmentsLoadedEvent, value);
            }
        }

        public event RoleAssignmentsNeedDataSourceEventHandler NeedDataSource
        {
            add
            {
                this.Events.AddHandler(NeedDataSourceEvent, value);
            }
            remove
            {
                this.Events.RemoveHandler(NeedDataSourceEvent, value);
            }
        }

        public event EventHandler<RetrieveExpressionArgumentsEventArgs> RetrieveRuntime
        {
            add
            {
                this.Events.AddHandler(RetrieveRuntimeEvent, value);
            }

            remove
            {
                this.Events.RemoveHandler(RetrieveRuntimeEvent, value);
            }
        }

        #endregion

        #region Event handlers

        protected void OnRoleAssignmentsLoaded(int numberOfAssignments)
        {
            RoleAssignmentsLoadedEventHandler handler = (RoleAssignmentsLoadedEventHandler)this.Events[RoleAssignmentsLoadedEvent];

            if (handler != null)
            {
                handler(this, new RoleAssignmentsLoadedEventArgs(numberOfAssignments));
            }
        }

        /// <summary>
        /// The sender is passed through rather than replaced with this control, so handlers receive
        /// the grid and are expected to set its DataSource.
        /// </summary>
        protected void OnNeedDataSource(object sender, RoleAssignmentsNeedDataSourceEventArgs args)
        {
            var handler = (RoleAssignmentsNeedDataSourceEventHandler)this.Events[NeedDataSourceEvent];

            if (handler != null)
            {
                handler(sender, args);
            }
        }

        /// <summary>
        /// Skips the event once Activity is known and leaves args unchanged, so callers must then
        /// read Activity themselves.
        /// </summary>
        protected void OnRetrieveRuntime(RetrieveExpressionArgumentsEventArgs args)
        {
            // The activity has already been set
            if (this.Activity != null)
            {
                return;
            }

            EventHandler<RetrieveExpressionArgumentsEventArgs> handler = (EventHandler<RetrieveExpressionArgumentsEventArgs>)this.Events[RetrieveRuntimeEvent];

            if (handler != null)
            {
                handler(this, args);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Gets all added/modified/deleted roleAssignments
        /// </summary>
        /// <returns></returns>
        public List<RoleAssignmentData> GetChanges()
        {
            RoleAssignmentDataCollection assignments = this.RoleAssignments;
            List<RoleAssignmentData> changes = new List<RoleAssignmentData>();
            if (assignments != null)
            {
                // Added and modified items come first, followed by the items in Deleted; unchanged
                // items are left out. A null collection yields an empty list.
                changes.AddRange(assignments.Where(item => item.State == RoleAssignmentDataState.Added || item.State == RoleAssignmentDataState.Modified));
                changes.AddRange(assignments.Deleted);
            }
            return changes;
        }

        public void AcceptChanges()
        {
            // Requires the collection to be loaded; after UndoChanges it is null until the next
            // load.
            this.RoleAssignments.AcceptChanges();
        }

        public void UndoChanges()
        {
            // Dropping the view-state copy makes the next EnsureItems call or prerender raise
            // NeedDataSource again and reload the data.
            this.RoleAssignments = null;
        }

        public virtual void Validate()
        {
        }

        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            RetrieveExpressionArgumentsEventArgs args = new RetrieveExpressionArgumentsEventArgs();

            // On a fresh request Activity is still null, so the event is raised. Only the first
            // runtime argument is used, and it is cast to SharingActivity.
            this.OnRetrieveRuntime(args);

            if (args.RuntimeArguments != null && args.RuntimeArguments.Length > 0)
            {
                this.Activity = (SharingActivity)args.RuntimeArguments[0];
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

		        // Registered with a fingerprinted URL under a fixed type and key, so the script is
		        // included once per page even when several of these controls are present.
		        ScriptManager.RegisterClientScriptInclude(this.Page, this.Page.GetType(), "CommonRoleAssignmentsjs",  UrlUtility.GetFingerprint("~/Web/UI/Resources/JavaScript/Security/CommonRoleAssignments.js"));
        }

        internal void EnsureItems()
        {
            // Loads only when nothing is in view state, so repeated calls keep pending edits
            // instead of reloading.
            if (this.RoleAssignments == null)
            {
                OnNeedDataSource(this.Grid, new RoleAssignmentsNeedDataSourceEventArgs(this.DataSourceType));

                this.RoleAssignments = (RoleAssignmentDataCollection)this.Grid.DataSource;
            }
        }
    }
}
