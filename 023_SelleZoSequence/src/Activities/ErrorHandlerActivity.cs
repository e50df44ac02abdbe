/*
 * Records the error that led into this activity as a row in the activity's data source and exposes
 * it to expressions through ErrorHandlerActivityView. Execute takes the exception held in
 * TempError on the source activity instance. It fills ErrorHandlerTableParameters with the
 * exception's type name, full type name, message and XML form, and inserts the row through the
 * workflow store's executor. It then points the instance's data key at that row by fldIActId.
 * ErrorHandlerActivityPersistenceManager declares the table's columns, and the view later reads
 * the newest row back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;

using SelleZo.Sequence;
using SelleZo.Sequence.Descriptors;
using SelleZo.Sequence.ComponentModel;

using SelleZo.Sequence.Data;
using SelleZo.Utility;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Expressions.Projection.ObjectModel;
using SelleZo.Sequence.Expressions.Projection.Dynamic;
using SelleZo.Sequence.Expressions.Built_in;
using SelleZo.Sequence.AdministrationManagement;
using SelleZo.Sequence.Execution;
using SelleZo.Sequence.ExecutionEngine;
using SelleZo.Sequence.Ofs;
using SelleZo.Sequence.DesignTime;
using SelleZo.Sequence.ComponentModel.EventDescriptors;
using System.Xml.Serialization;
using System.Drawing;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.Activities
{
    [Serializable]
    [ActivityMetadata("{A43811D2-3629-4de1-A542-2B285BA1BE04}", "ErrorHandler")]
    [RsDisplayName("CmErrorHandlerActivityActivityDisplayName")]
    [RsCategory("CmServerSideSection")]
    [ActivityImage("ErrorHandler.png")]
    [RsDescription("CmErrorHandlerActivityActivityDescription")]
    [Designer("SelleZo.Sequence.Design.Web.UI.Activities.ErrorHandler.ErrorHandlerActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(SelleZo.Sequence.ComponentModel.IWebWorkflowElementDesigner))]
    [Designer("SelleZo.Sequence.Design.Web.UI.Activities.ErrorHandler.ErrorHandlerActivityWebRootDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(SelleZo.Sequence.ComponentModel.IWebRootDesigner))]
    [TypeDescriptionProvider(typeof(DefaultActivityTypeDescriptionProvider<ErrorHandlerActivity>))]
    [ToolboxBitmap(typeof(ErrorHandlerActivity), "Toolbox.Bitmaps.ErrorHandlerActivity.png")]
    [ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]
    public sealed class ErrorHandlerActivity : OperationalActivity
    {
        /// <summary>
        /// Expressions see this activity through the view, whose default member is Exception.
        /// </summary>
        public override ActivityView GetView()
        {
            return new ErrorHandlerActivityView(this);
        }

        /// <summary>
        /// Runs only from Created. A repeat call on an instance already executed does nothing, so
        /// the error row is not inserted twice.
        /// </summary>
        protected internal override void Execute(ActivityExecutionContext ctx)
        {
            ActivityInstance current = ctx.CurrentInstance;

            if (current.Status == ActivityInstanceStatus.Created)
            {
                try
                {
                    // With no source instance, or a source holding no error, ex is null and the
                    // four exception values stay null, so the inserted row carries only the
                    // instance Id.
                    Exception ex = current.SourceActivityInstance == null ? null : current.SourceActivityInstance.TempError;

                    string exceptionName = null;
                    string exceptionType = null;
                    string exceptionMessage = null;
                    string exceptionXml = null;
                    
                    if(ex != null)
                    {
                        exceptionName = ex.GetType().Name;
                        exceptionType = ex.GetType().FullName;
                        exceptionMessage = ex.Message;
                        // This XML form is what ErrorHandlerActivityView parses back into an
                        // ExceptionView.
                        exceptionXml = ExceptionView.FromException(ex).ToXml("Sequence.Activities.ErrorHandlerActivity");
                    }

                    //Update the data source
                    ErrorHandlerTableParameters pars = new ErrorHandlerTableParameters();
                    pars.ActivityInstanceId = current.Id;
                    pars.Name = exceptionName;
                    pars.AssemblyQualifiedName = exceptionType;
                    pars.Message = exceptionMessage;
                    pars.ExceptionXml = exceptionXml;

                    // The insert happens before the data key and status are set. If it throws, the
                    // status stays Created, but the finally block still marks the instance
                    // modified.
                    ctx.WorkflowInstance.Store.GetExecutor(this.DataSource).ExecuteInsert(pars);

                    // The data key ties the instance to the row just inserted, since fldIActId
                    // holds current.Id in both places.
                    current.DataKeyValue = new SelleZo.Sequence.Data.DataKey("fldIActId", current.Id);

                    current.SetStatus(ActivityInstanceStatus.Executed);

                }
                finally
                {
                    // Runs on success and failure alike, so once past the status check the
                    // instance is flagged modified even when the insert throws.
                    current.SetModified();
                }
            }
        }

        /// <summary>
        /// A single manager supplies the table layout that this activity's rows are inserted into.
        /// </summary>
        protected override IEnumerable<IPersistenceManager> GetPersistanceManagers()
        {
            return new IPersistenceManager[] { new ErrorHandlerActivityPersistenceManager(this) };
        }
    }
}
