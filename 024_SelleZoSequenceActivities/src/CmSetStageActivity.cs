/*
 * SetStageActivity evaluates its Stage expression and, if the workflow executor allows it, moves
 * the workflow instance to that stage. It then writes the previous and requested stage to a log
 * row keyed by workflow instance id and activity instance id. Rollback reads that row back and
 * restores the previous stage. SetStageActivityPersistenceManager declares the columns of that log
 * table. SetStageActivityView shows the old and new stage from the last logged row, caching them
 * in the view's items so later reads skip the data lookup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Drawing = System.Drawing;
using System.Data;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Activities
{

    /// <summary>
    /// The stage is held as an expression, not a fixed string; Execute evaluates it to a string
    /// against the current workflow instance and activity instance.
    /// </summary>
    [Serializable]
    [ActivityMetadata("{8D68C61D-8A0B-4158-9881-4C95B0EB96BF}")]
    [RsDisplayName("CmSetStageActivityDisplayName")]
    [RsCategory("CmServerSideSection")]
    [ActivityImage("SetStageActivity.png")]
    [RsDescription("CmSetStageActivityDescription")]
    [Designer("SelleZo.Sequence.Design.Web.UI.Activities.SetStage.SetStageActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebWorkflowElementDesigner))]
    [Drawing::ToolboxBitmap(typeof(SetStageActivity), "Toolbox.Bitmaps.SetStageActivity.bmp")]
    [ValidationProvider(typeof(ComponentModel.Validation.SetStageActivityValidationProvider))]
    [TypeDescriptionProvider(typeof(ActivityTypeDescriptionProvider<SetStageActivity>))]
    [DeploymentActions(CanBeSelectedForImport = true, DeploymentName = "Activity")]
    [ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]
    public sealed class SetStageActivity : OperationalActivity
    {
        /// <summary>
        /// These column names are shared by the insert/update in UpdateDataSource, the read in
        /// RollbackInstance, the table definition in the persistence manager and the view, so a
        /// rename must hold in all four.
        /// </summary>
        internal const string FieldOldStage = "fldOldStage";
        internal const string FieldNewStage = "fldNewStage";

        public SetStageActivity()
        {
        }

        [RefreshProperties(RefreshProperties.Repaint)]
        [BasicUIBrowsable(true)]
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.SetStageActivityStageWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
        public SqExpression Stage
        {
            get { return this.Get<SqExpression>("Stage"); }
            set { this.Set("Stage", value); }
        }

        [Browsable(false)]
        internal bool IsStageConstantValue
        {
            get
            {
                var stage = this.Get<SqExpression>("Stage");
                // True when no expression is set, or when parsing it as a string-typed expression
                // gives a constant body: a literal stage parses to ExpressionType.Constant, while
                // any other body kind gives false.
                return (stage == null || stage.Parse(typeof(string), this).Body.NodeType == System.Linq.Expressions.ExpressionType.Constant);
            }
        }

        public override ActivityView GetView()
        {
            return new SetStageActivityView(this);
        }

        protected override IEnumerable<Data.IPersistenceManager> GetPersistanceManagers()
        {
            return new Data.IPersistenceManager[] { new SetStageActivityPersistenceManager(this) };
        }

        /// <summary>
        /// Runs only for an instance whose status is still Created, so a step that is already
        /// completed is not applied a second time.
        /// </summary>
        protected override void Execute(ActivityExecutionContext ctx)
        {
            var activityInstance = ctx.CurrentInstance;
            if (activityInstance.Status == ActivityInstanceStatus.Created)
            {
                try
                {
                    var executor = SelleZo.Sequence.Operations.WorkflowExecutor.GetExecutor(activityInstance.WorkflowInstance);
                    // The current stage is read before SetStage runs, so the logged old value is
                    // the one in force before this activity.
                    var oldStage = activityInstance.WorkflowInstance.Stage;
                    var newStage = this.Stage.Invoke<string>(activityInstance.WorkflowInstance, activityInstance);

                    // When CanSetStage refuses, the stage is left as it is, but the log row below
                    // is still written with the requested value, so fldNewStage records the
                    // request rather than the stage actually applied.
                    if (executor.CanSetStage(newStage))
                    {
                        executor.SetStage(newStage);
                    }

                    // Besides writing the row, this sets DataKeyValue, which RollbackInstance
                    // later uses to find the same row.
                    this.UpdateDataSource(ctx, oldStage, newStage);

                    // Completed is set only once the row is written; if anything above throws, the
                    // status stays Created, but the finally block still marks the instance modified.
                    activityInstance.SetStatus(ActivityInstanceStatus.Completed);
                }
                finally
                {
                    activityInstance.SetModified();
                }
            }
        }

        protected override void RollbackInstance(ActivityInstance activityInstance)
        {
            var setStageActivity = (SetStageActivity)activityInstance.Activity;
            // The stage is restored only for a database-table data source; for any other kind,
            // only the base rollback runs.
            var dbTableDataSource = setStageActivity.DataSource as DbTableDataSourceDefinition;
            if (dbTableDataSource != null)
            {
                var dataSource = activityInstance.WorkflowInstance.Store.GetExecutor(this.DataSource);
                var dataKeyValue = activityInstance.DataKeyValue.ToDictionary();
                string oldStage = null;
                bool hasResult = false;

                // Suppress keeps this read out of any ambient transaction, and the reader is
                // closed before the stage is changed.
                using (new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Suppress))
                using (var results = (IDataReader)dataSource.Execute(dataKeyValue))
                {
                    // Only the first returned row is used; if none comes back, hasResult stays
                    // false and the stage is not touched.
                    if (results.Read())
                    {
                        var oldStageValue = results[FieldOldStage];
                        // A database null becomes a null stage, and that null is then offered to
                        // CanSetStage like any other value.
                        oldStage = DBNull.Value.Equals(oldStageValue) ? null : oldStageValue.ToString();
                        hasResult = true;
                    }
                }

                if (hasResult)
                {
                    var workflowExecutor = SelleZo.Sequence.Operations.WorkflowExecutor.GetExecutor(
                        activityInstance.WorkflowInstance);

                    if (workflowExecutor.CanSetStage(oldStage))
                    {
                        workflowExecutor.SetStage(oldStage);
                    }
                }
            }

            // The base rollback runs in every case, after any stage restore.
            base.RollbackInstance(activityInstance);
        }

        private void UpdateDataSource(ActivityExecutionContext ctx, string oldStage, string newStage)
        {
            var values = new Dictionary<string, object>
            {
                { FieldOldStage, oldStage },
                { FieldNewStage, newStage },
            };
            // The row is matched on the workflow instance id plus the activity instance id, so
            // running the same activity instance again updates its row instead of adding a second
            // one.
            var keys = new Dictionary<string, object>
            {
                { "fldIWfId", ctx.WorkflowInstance.Id },
                { "fldIActId", ctx.CurrentInstance.Id },
            };

            ctx.WorkflowInstance.Store.GetExecutor(this.DataSource).ExecuteInsertOrUpdate(values, keys);
            var currentInstance = ctx.CurrentInstance;
            // The key stored on the instance holds only the activity instance id, and that is what
            // the rollback query receives.
            currentInstance.DataKeyValue = new Data.DataKey("fldIActId", currentInstance.Id);
        }
    }

    /// <summary>
    /// Defines the table for the set-stage log. Only the mandatory fields are used.
    /// </summary>
    internal sealed class SetStageActivityPersistenceManager : ActivityPersistenceManager
    {
        internal SetStageActivityPersistenceManager(DataBoundActivity activity)
            : base(activity)
        {
        }

        protected override IEnumerable<Data.IDbDataField> GetMandatoryFields()
        {
            // fldId is the 64-bit primary key; the two stage columns are declared with length 255
            // and, like the two id columns, marked with the same true flag.
            return new[]
            {
                new Data.DbDataField("fldId", DbType.Int64, 8, false, Data.DbKeyType.PrimaryKey, true, true, 1, 1),
                new Data.DbDataField("fldIWfId", DbType.Int64, 8, true),
                new Data.DbDataField("fldIActId", DbType.Int64, 8, true),
                new Data.DbDataField(SetStageActivity.FieldOldStage, DbType.String, 255, true),
                new Data.DbDataField(SetStageActivity.FieldNewStage, DbType.String, 255, true)
            };
        }

        protected override IEnumerable<Data.IDbDataField> GetPersistanceFields()
        {
            // No fields beyond the mandatory ones are persisted.
            return new Data.DbDataField[0];
        }
    }

    [Designer("SelleZo.Sequence.Design.Expressions.SetStageActivityViewExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
        "SelleZo.Sequence.Design.Expressions.IExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public class SetStageActivityView : DataBoundActivityView
    {
        /// <summary>
        /// Null means not loaded yet; string.Empty means loaded but no value was found, which stops
        /// a reload on every read.
        /// </summary>
        private string oldStage;
        private string newStage;

        public SetStageActivityView(SetStageActivity activity)
            : base(activity)
        {
        }

        public override DbTableDataView Data => base.Data;

        public string OldStage
        {
            get
            {
                this.EnsureOldStage();
                return this.oldStage;
            }
        }

        /// <summary>
        /// Lookup order: the cached field, then the view item "OldStage", then the last row of
        /// Data, then string.Empty. For example, with three rows, row index 2 is read; a non-string
        /// value such as DBNull fails the "as string" cast and ends as string.Empty.
        /// </summary>
        private void EnsureOldStage()
        {
            if (this.oldStage == null)
            {
                this.oldStage = this.GetItem<string>("OldStage");
                if (this.oldStage == null)
                {
                    var data = this.Data;
                    if (data != null
                        && data.Count > 0)
                    {
                        this.oldStage = data[data.Count - 1][SetStageActivity.FieldOldStage] as string;
                    }
                    if (this.oldStage == null)
                    {
                        this.oldStage = string.Empty;
                    }
                    // This getter call re-enters EnsureOldStage, but the field is now non-null, so
                    // it just returns the cached value that is stored as the item.
                    this.SetItem("OldStage", this.OldStage);
                }
            }
        }

        public string NewStage
        {
            get
            {
                this.EnsureNewStage();
                return this.newStage;
            }
        }

        /// <summary>
        /// Same lookup order as EnsureOldStage, using the "NewStage" item and the fldNewStage
        /// column.
        /// </summary>
        private void EnsureNewStage()
        {
            if (this.newStage == null)
            {
                this.newStage = this.GetItem<string>("NewStage");
                if (this.newStage == null)
                {
                    var data = this.Data;
                    if (data != null
                        && data.Count > 0)
                    {
                        this.newStage = data[data.Count - 1][SetStageActivity.FieldNewStage] as string;
                    }
                    if (this.newStage == null)
                    {
                        this.newStage = string.Empty;
                    }
                    this.SetItem("NewStage", this.NewStage);
                }
            }
        }
    }
}
