/*
 * Updates rows returned by a query expression by setting configured fields, then submits all
 * changes in one transaction. Execute runs only while the instance is Created. It first resolves
 * and caches the target activity and query name through EnsureTargetQuery, then invokes
 * TargetQuery to get rows. It wraps those rows in a DataActivityEntityQueryMethodDataReader and
 * evaluates each field assignment against the current row. Updates are queued per row and
 * submitted together, after which the instance is marked Executed and, whether or not that
 * succeeded, modified.
 */
namespace SelleZo.Sequence.Activities
{
    using SelleZo.Sequence;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Data.Modeling;
    using SelleZo.Sequence.Diagnostics;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Expressions.Compilation;
    using SelleZo.Sequence.Linq;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq.Expressions;
    using System.Transactions;

    /// <summary>
    /// Provides capabilities for executing updates against a LINQ data context.
    /// </summary>
    [Serializable]
    [TypeDescriptionProvider(typeof(ActivityTypeDescriptionProvider<DataUpdateActivity>))]
    [RsDisplayName("CmDataUpdateActivityName")]
    [RsCategory("CmDataSection")]
    [Designer("SelleZo.Sequence.Design.Web.UI.Activities.Data.DataUpdateActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebWorkflowElementDesigner))]
    [ValidationProvider(typeof(DataUpdateActivityValidationProvider))]
    [ActivityMetadata("{3A38086A-538C-4E5B-91E5-B7E9FBA94E78}", "Data Update")]
    [ActivityImage("DataUpdateActivity.png")]
    [RsDescription("CmDataUpdateActivityDescription")]
    [ToolboxBitmap(typeof(DataUpdateActivity), "Toolbox.Bitmaps.DataUpdateActivity.bmp")]
    public sealed class DataUpdateActivity : DataManipulationActivity
    {
        #region Non-Serialized Instance Variables
        /// <summary>
        /// The targeted activity identifier.
        /// </summary>
        [NonSerialized]
        Guid targetActivityId;
        /// <summary>
        /// The full name of the targeted query.
        /// </summary>
        [NonSerialized]
        string targetQueryName;
        /// <summary>
        /// The local name of the targeted query.
        /// </summary>
        [NonSerialized]
        string targetQueryLocalName;
        /// <summary>
        /// Whether the targeted query was parsed.
        /// </summary>
        [NonSerialized]
        bool targetQueryParsed;
        #endregion

        #region Properties
        /// <summary>
        /// The runtime query expression that identifies the launched query.
        /// </summary>
        [RsDisplayName("CmDataActivityTargetQuery")]
        [RsCategory("CmActivityDataCategory")]
        [ExpressionValidation(IsRequired = true)]
        [BasicUIBrowsable(true)]
        public SqExpression TargetQuery
        {
            // The value is kept in the activity's property store under the key "TargetQuery".
            get { return this.Get<SqExpression>("TargetQuery"); }
            set { this.Set("TargetQuery", value); }
        }

        /// <summary>
        /// A set of assignments that describes how to post form field values onto
        /// the launched query.
        /// </summary>
        [RsCategory("CmActivityDataCategory")]
        [RsDisplayName("CmDataActivityMapping")]
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.DataActivityQueryWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
        [BasicUIBrowsable(true)]
        public DataActivityQueryFieldAssignmentCollection QueryFieldAssignments
        {
            get { return this.GetOrCreate<DataActivityQueryFieldAssignmentCollection>("QueryFieldAssignments"); }
        }
        #endregion

        /// <summary>
        /// Invoked by the engine to execute and manage the life cycle of this <see cref="Activity"/>.
        /// </summary>
        protected override void Execute(ActivityExecutionContext ctx)
        {
            var activityInstance = ctx.CurrentInstance;

            // Instances that are not in Created do nothing here, so a repeated call after success
            // does not apply the updates again.
            if (activityInstance.Status == ActivityInstanceStatus.Created)
            {
                try
                {
                    // Fills targetActivityId and targetQueryName, which the steps below depend on.
                    EnsureTargetQuery();

                    // With no assignments, the query is never invoked and the activity goes
                    // straight to Executed.
                    if (this.QueryFieldAssignments != null && this.QueryFieldAssignments.Count > 0)
                    {
                        var runtimeExpr = RuntimeExpression.Create(activityInstance);
                        var rows = TargetQuery.Invoke(ThrowOnErrorInvoking, runtimeExpr);

                        // A null result skips the update entirely but still counts as a successful
                        // execution.
                        if (rows != null)
                        {
                            // The target activity's data model decides which data context is
                            // opened.
                            var targetActivity = Workflow.GetActivity(targetActivityId) as IEntityBoundActivity;

                            using (var dataContext = DataContextManager.CreateDataContext(targetActivity.DataModel, ctx.WorkflowInstance.Engine))
                            {
                                var table = dataContext.GetDataTable(targetQueryName);

                                var parseContext = ExpressionParseContext.Create(this);
                                // The query is parsed again here to get the EntityQuery handed to
                                // the reader, which the normalizer uses to register it in the
                                // parse scope.
                                var queryExpr = TargetQuery.Parse(parseContext).Body;
                                var entityQuery = parseContext.Scope.Find(queryExpr, typeof(EntityQuery)) as EntityQuery;
                                var dataReader = new DataActivityEntityQueryMethodDataReader(rows, entityQuery);
                                // Assignment values are invoked with this runtime expression,
                                // which carries the reader as its data source, so each value is
                                // evaluated against the current row.
                                var dataRuntimeExpr = RuntimeExpression.Create(activityInstance, dataReader);
                                int index = 0;

                                // MoveNext runs before the limit check, and index counts rows
                                // already processed. For example, with three rows and a limit that
                                // rejects index 2, rows one and two are updated and index ends at
                                // 2.
                                while (dataReader.MoveNext() && CanProcessNextRow(index))
                                {
                                    index++;

                                    var dataRowItem = dataReader.Item as IDataRow;

                                    // Assignments are applied in collection order, and each value
                                    // is evaluated anew for every row.
                                    foreach (var queryFieldAssignment in this.QueryFieldAssignments)
                                        dataRowItem.SetField(queryFieldAssignment.FieldName, queryFieldAssignment.Value.Invoke(ThrowOnErrorInvoking, dataRuntimeExpr));

                                    // This only queues the row; nothing is written until
                                    // SubmitChanges.
                                    table.UpdateOnSubmit(dataRowItem);
                                }

                                using (TransactionScope scope = this.CreateTransactionScope())
                                {
                                    dataContext.SubmitChanges();
                                    // Complete is reached only if SubmitChanges returns. An
                                    // exception disposes the scope without completing it, so none
                                    // of the queued updates are committed.
                                    scope.Complete();
                                }

                                if (DiagnosticUtility.Runtime.ShouldTraceInformation)
                                    DiagnosticUtility.Runtime.TraceInformation(Rs.TraceDataUpdateInformation, index, targetQueryName);
                            }
                        }
                    }

                    // The status only moves to Executed after the submit succeeds; an exception
                    // leaves the instance in Created.
                    activityInstance.SetStatus(ActivityInstanceStatus.Executed);
                }
                finally
                {
                    // Runs even when an exception escapes, so a failed attempt still marks the
                    // instance as modified while it stays in Created.
                    activityInstance.SetModified();
                }
            }
        }

        /// <summary>
        /// Ensures the target query is parsed and located for subsequent execution.
        /// </summary>
        void EnsureTargetQuery()
        {
            // These cache fields are NonSerialized, so after deserialization the flag is false and
            // the target is resolved again. The second check under the lock stops two threads from
            // both parsing.
            if (!targetQueryParsed)
            {
                lock (SyncRoot)
                {
                    if (!targetQueryParsed)
                    {
                        var parseContext = ExpressionParseContext.Create(this);
                        var queryExpr = TargetQuery.Parse(parseContext).Body;
                        // The parse scope yields both the activity that owns the query and the
                        // EntityQuery itself, each looked up by type.
                        var entityBoundActivity = parseContext.Scope.Find(queryExpr, typeof(Activity)) as IEntityBoundActivity;
                        var entityQuery = parseContext.Scope.Find(queryExpr, typeof(EntityQuery)) as EntityQuery;

                        this.targetActivityId = entityBoundActivity.Id;
                        this.targetQueryLocalName = entityQuery.Name.LocalName;
                        this.targetQueryName = (string)entityQuery.Name;
                        // The flag is set only after every cached field has been assigned.
                        this.targetQueryParsed = true;
                    }
                }
            }
        }
    }
}
