/*
 * Runs one database stored procedure as a workflow step and records the step as executed. The
 * procedure name, parameters and timeout all live on the data source definition built by
 * CreateDataSource, which uses the default connection and the stored procedure command type with a
 * DataSet result. Execute builds an execution context holding the current activity instance and
 * its workflow instance, calls the executor with a set number of retries, and sets the instance to
 * Executed on success; on failure it marks the instance modified and rethrows. A compensating
 * activity may be referenced and is reported through HasCompensatingActivity.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Activities
{
    [Serializable]
    [ActivityMetadata("{43758D35-686F-4354-A55A-E061864F32FE}", "Sp")]
    [DebuggingTypeDescriptionProvider("SelleZo.Sequence.Diagnostics.ComponentModel.StoredProcedureActivityDebuggingTypeDescriptionProvider, SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [RsDisplayName("CmStoredProcedureActivityDisplayName"), RsCategory("CmServerSideSection"), ActivityImage("StoredProcedure.png"), RsDescription("CmStoredProcedureActivityDescription")]
    [Designer("SelleZo.Sequence.Design.Web.UI.Activities.Sp.StoredProcedureActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebWorkflowElementDesigner))]
    [TypeDescriptionProvider(typeof(ActivityTypeDescriptionProvider<StoredProcedureActivity>))]
    [ToolboxBitmap(typeof(StoredProcedureActivity), "Toolbox.Bitmaps.StoredProcedureActivity.bmp")]
    [ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]
    public sealed class StoredProcedureActivity : OperationalActivity, ICompensatableActivity
    {
        [RsCategory("CmActivityDataCategory"), RsDisplayName("CmStoredProcedureActivityStoredProcedureName")]
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.SpActivitySpWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
        [BasicUIBrowsable(true)]
        public string StoredProcedureName
        {
            get
            {
                // The name is the data source's command text, read as a procedure name because
                // CreateDataSource sets the command type to StoredProcedure.
                return base.DataSource.CommandText;
            }
            set
            {
                base.DataSource.CommandText = value;
            }
        }

        [Browsable(false)]
        public DbDataSourceParameterCollection Parameters
        {
            get
            {
                return this.DataSource.Parameters;
            }
        }

        [BasicUIBrowsable(true)]
        public bool ThrowOnErrorInvoking
        {
            get 
            {
                // Defaults to false when nothing is stored; Execute copies the value into each new
                // execution context.
                return this.Get<bool>("ThrowOnErrorInvoking", false);
            }
            set
            {
                this.Set<bool>("ThrowOnErrorInvoking", value);
            }
        }

        /// <summary>
        /// How many more times a failed call of the procedure is made (0: none).
        /// </summary>
        [BasicUIBrowsable(true)]
        public int RetryCount
        {
            get { return this.Get<int>("RetryCount", 0); }
            set { this.Set<int>("RetryCount", value); }
        }

        /// <summary>
        /// Seconds waited before a failed call is made again.
        /// </summary>
        [BasicUIBrowsable(true)]
        public int RetryDelay
        {
            get { return this.Get<int>("RetryDelay", 0); }
            set { this.Set<int>("RetryDelay", value); }
        }

        /// <summary>
        /// The command timeout of the call, in seconds: the data source's (null sets its default back).
        /// </summary>
        [BasicUIBrowsable(true)]
        public int? CommandTimeout
        {
            get { return this.DataSource.CommandTimeout; }
            set { this.DataSource.CommandTimeout = value ?? new DbDataSourceDefinition().CommandTimeout; }
        }

        [Browsable(false)]
        public bool HasCompensatingActivity
        {
            get
            {
                // True exactly when a compensating activity reference is stored.
                if (this.CompensatingActivity == null)
                    return false;

                return true;
            }
        }

        [Browsable(false)]
        public ActivityReference CompensatingActivity
        {
            get
            {
                return this.Get<ActivityReference>("CompensatingActivity");
            }
            set
            {
                this.Set<ActivityReference>("CompensatingActivity", value);
            }
        }

        protected override void Execute(ActivityExecutionContext ctx)
        {
            ActivityInstance ai = ctx.CurrentInstance;

            // Only a new (Created) instance runs the procedure; any other status leaves the
            // instance untouched, so a re-entry does not call it twice.
            if (ai.Status == ActivityInstanceStatus.Created)
            {
                try
                {
                    // A fresh context for each run, carrying the activity instance and then its
                    // workflow instance as expression parameters, plus the error flag.
                    var dsctx = new DataSourceExecutionContext();
                    dsctx.ExpressionParameters.Add(ai);
                    dsctx.ExpressionParameters.Add(ai.WorkflowInstance);
                    dsctx.ThrowOnErrorInvoking = this.ThrowOnErrorInvoking;
                    // A failed call is made again RetryCount times, RetryDelay seconds apart; the
                    // last failure is thrown.
                    for (int attempt = 0; ; attempt++)
                    {
                        try
                        {
                            ((DbDataSourceExecutor)this.DataSource.GetExecutor()).Execute(dsctx);
                            break;
                        }
                        catch when (attempt < this.RetryCount)
                        {
                            // Example: RetryCount 2 and RetryDelay 5 give up to three calls, with
                            // a five-second pause after the first and second failures; a third
                            // failure fails the filter and reaches the outer catch. A RetryCount
                            // of 0 or below never retries. The pause blocks the executing thread.
                            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(this.RetryDelay));
                        }
                    }
                    // Executed is set only after a call returns without throwing.
                    ai.SetStatus(ActivityInstanceStatus.Executed);
                }
                catch
                {
                    // Every failure, including the one after the last retry, marks the instance
                    // modified before the exception is rethrown with its original stack trace.
                    ai.SetModified();
                    throw;
                }
            }
        }

        protected override DbDataSourceDefinition CreateDataSource()
        {
            // A new definition uses the default connection and the stored procedure command type,
            // with a DataSet return type.
            return new DbDataSourceDefinition()
                {
                    UseDefaultConnection = true,
                    CommandType = CommandType.StoredProcedure,
                    ReturnType = DbReturnType.DataSet
                };
        }
    }
}
