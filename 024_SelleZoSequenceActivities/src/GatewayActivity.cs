/*
 * Coordinates gateway activities whose instances collect tokens from several incoming links, with
 * one stored row per token keyed by workflow instance, gateway instance, source instance and
 * incoming link. OnExecuting loads the workflow's token rows to decide whether an arriving source
 * joins an existing gateway instance or a new one is created. Derived activities call
 * UpdateDataSource to record the token, and GetSourceInstances rebuilds the source list from the
 * rows. While the activity is being edited, its data source is held to DataSet results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using SelleZo.Sequence.Activities.Utility;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Activities
{
    [Serializable]
    [ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]
    public abstract class GatewayActivity : DataBoundActivity, IBlockingActivity
    {
        #region Constructors

        public GatewayActivity()
        {
        }

        #endregion // Constructors
        #region Properties

        [Browsable(false)]
        [NonPersistable]
        public override bool SupportsMultipleSourceInstances
        {
            get { return true; }
        }

        bool IBlockingActivity.IsBlocking
        {
            get { return true; }
             // Always reports true; the setter stores nothing and hands off to ThrowUtil.
             set { ThrowUtil.CannotModifyPropertyValue("IsBlocking"); }
        }

        #endregion // Properties
        #region Methods

        protected override DbDataSourceDefinition CreateDataSource()
        {
            // Forces DataSet results so that every stored token row of the workflow can be loaded.
            var def = base.CreateDataSource();
            def.ReturnType = DbReturnType.DataSet;
            return def;
        }

        protected override void OnBeginEdit()
        {
            base.OnBeginEdit();
            // Running the handler once before subscribing also coerces a ReturnType that is
            // already not DataSet, not only later changes.
            OnDataSourcePropertyChanged(this, new PropertyChangedEventArgs("ReturnType"));
            DataSource.PropertyChanged += OnDataSourcePropertyChanged;
        }

        protected override void OnEndEdit()
        {
            base.OnEndEdit();
            // Must stay paired with the subscription in OnBeginEdit, or the handler stays attached
            // to the data source after editing.
            DataSource.PropertyChanged -= OnDataSourcePropertyChanged;
        }

        protected override void OnExecuting(ActivityExecutingEventArgs e)
        {
            if (e.SourceInstance == null)
            {
                throw ThrowUtil.SourceActivityInstanceRequired();
            }
            // The link from the source activity into this gateway names the incoming branch;
            // without one the method returns and leaves e.Instances unchanged.
            Link sourceLink = e.SourceInstance.Activity.TargetLinks.Where(link => link.TargetActivity == this).FirstOrDefault();
            if (sourceLink == null)
            {
                return;
            }
            
            ActivityInstance gatewayInstance = null;
            
            DataTable dataTable = new DataTable();
            var keys = new Dictionary<string, object>();
            keys.Add("fldIWfId", e.WorkflowInstance.Id);
            // Only fldIWfId is passed as a key, so the table can hold rows of several gateway
            // instances of this workflow instance.
            e.WorkflowInstance.Store.GetExecutor(this.DataSource).LoadDataTable(dataTable, keys);

            if (dataTable.Rows.Count == 0)
            {
                CreateInstance(e.Context);
                return;
            }

            EnumerableRowCollection<DataRow> rows = dataTable.AsEnumerable();
            // If we have a row with fldIActId and fldLinkGuid equal to current one, we are loading an activity instance with active tokens
            long actInstanceId = rows.Where(row => row.Field<Guid>("fldLinkGuid") == sourceLink.Id
                                                   && row.Field<long>("fldSourceIActId") == e.SourceInstance.Id)
                                     .Select(row => row.Field<long>("fldIActId"))
                                     .FirstOrDefault();

            // An id of 0 means no row pairs this link with this source instance yet; when one
            // does, the method returns without touching e.Instances.
            if (actInstanceId == default(long))
            {
                // Get the activities groups by activity instance id, i.e, tokens that are paired to the same activity instance.
                var rowsGroupedByInstanceId =
                    rows.GroupBy(dr => dr.Field<long>("fldIActId")).Where(g => !g.Any(r => r.Field<Guid>("fldLinkGuid") == sourceLink.Id));
                // The smallest id among instances still lacking a token for this link wins.
                // Example: rows (5, A), (5, B), (9, A) and a token on link B choose 9; a token on
                // link C finds both qualifying and chooses 5.
                actInstanceId = rowsGroupedByInstanceId.Count() > 0 ? rowsGroupedByInstanceId.Min(g => g.Key) : 0L;
                if (actInstanceId == default(long))
                {
                    // Either no token found, we are loading an activity instance with no tokens or the source instance is not know, cancel execution
                    CreateInstance(e.Context);
                    return;
                }
                
                gatewayInstance = e.WorkflowInstance.GetActivityInstance(actInstanceId);
                // Only a Created or Pending instance is joined; in any other status nothing is
                // added and no instance is created. The Contains check keeps it from being listed
                // twice.
                if (gatewayInstance.Status == ActivityInstanceStatus.Created || gatewayInstance.Status == ActivityInstanceStatus.Pending)
                {
                    if (!e.Instances.Contains(gatewayInstance))
                    {
                        e.Instances.Add(gatewayInstance);
                    }
                }
            }
        }

        protected virtual void UpdateDataSource(ActivityExecutionContext ctx, Guid linkId)
        {
            // Writes one token row pairing the current instance with its source instance and
            // incoming link, so ctx.SourceInstance must be set. The finally block marks the
            // instance modified even if the insert throws.
            try
            {
                var keys = new Dictionary<string, object>();
                keys.Add("fldIWfId", ctx.WorkflowInstance.Id);
                keys.Add("fldIActId", ctx.CurrentInstance.Id);
                keys.Add("fldSourceIActId", ctx.SourceInstance.Id);
                keys.Add("fldLinkGuid", linkId);
                ctx.WorkflowInstance.Store.GetExecutor(this.DataSource).ExecuteInsert(keys);
            }
            finally
            {
                ctx.CurrentInstance.SetModified();
            }
        }

        protected override IEnumerable<ActivityInstance> GetSourceInstances(ActivityInstance instance)
        {
            Guard.ArgumentNotNull("instance", instance);
            if (instance.DataKeyValue == null)
            {
                return base.GetSourceInstances(instance);
            }

            // Source instances come from the token rows in the instance's view, one per row; a row
            // whose fldSourceIActId cannot be read or resolved is traced and skipped, so the list
            // can be shorter than the row count.
            List<ActivityInstance> sourceInstances = new List<ActivityInstance>();
            var wi = instance.WorkflowInstance;
            var view = (DataBoundActivityView)instance.GetView();

            DbTableDataRowView rowView;
            foreach (DataRowView x in view.Data)
            {
                rowView = (DbTableDataRowView)x;
                try
                {
                    sourceInstances.Add(wi.GetActivityInstance((long)rowView["fldSourceIActId"]));
                }
                catch (Exception ex)
                {
                    if (DiagnosticUtility.Runtime.ShouldTraceError)
                    {
                        DiagnosticUtility.Runtime.TraceErrorData(ex);
                    }
                }
            }
            return sourceInstances;
        }

        protected override IEnumerable<IPersistenceManager> GetPersistanceManagers()
        {
            // The one manager supplies the token table's columns: fldId, fldIWfId, fldLinkGuid,
            // fldIActId and fldSourceIActId.
            return new IPersistenceManager[] { new GatewayActivityPersistenceManager(this) };
        }

        private void OnDataSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any other return type is reverted to DataSet, because token loading depends on set
            // results.
            if (e.PropertyName == "ReturnType" && DataSource.ReturnType != DbReturnType.DataSet)
            {
                DataSource.ReturnType = DbReturnType.DataSet;
            }
        }
        #endregion // Methods
    }
}
