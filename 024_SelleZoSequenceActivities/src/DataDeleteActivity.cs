/*
 * Deletes the rows selected by a TargetQuery expression from the data model of the activity that
 * owns that query. EnsureTargetQuery runs first. It parses the expression once per activity object
 * and caches the owning activity's id and the query names in non-serialized fields that Execute
 * reads. Execute then evaluates the expression against the current instance and turns the result
 * into a sequence of rows. It opens a DataContext on the owner's data model and marks rows for
 * deletion up to the row limit. It submits them inside the transaction scope built by the base
 * class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Transactions;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence;
using SelleZo.Sequence.Expressions;
using System.Linq.Expressions;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Linq;
using System.Linq;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Activities.ComponentModel;

namespace SelleZo.Sequence.Activities
{

	/// <summary>
	/// This activity allows you to delete rows from the specified data-source.
	/// </summary>
	[Serializable]
	[RsDisplayName("CmDataDeleteActivityName"),
	 RsCategory("CmDataSection"),
	 Designer("SelleZo.Sequence.Design.Web.UI.Activities.Data.DataDeleteActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebWorkflowElementDesigner)),
	 ActivityMetadata("{252DB88A-AFAA-4B6D-8070-2077508B45EF}", "Data Delete"),
	 RsDescription("CmDataDeleteActivityDescription"),
	 ActivityImage("DataDeleteActivity.png"),
	 ToolboxBitmap(typeof(DataDeleteActivity), "Toolbox.Bitmaps.DataDeleteActivity.bmp"),
	 TypeDescriptionProvider(typeof(ActivityTypeDescriptionProvider<DataDeleteActivity>)),
	 ValidationProvider(typeof(DataDeleteActivityValidationProvider))]
	public sealed class DataDeleteActivity : DataManipulationActivity
	{
		/// <summary>
		/// The activity which holds the queried data model.
		/// </summary>
		[NonSerialized]
		private Guid targetActivityId;

		/// <summary>
		/// The queried data model's qualified name.
		/// </summary>
		[NonSerialized]
		private String targetQueryName;

		/// <summary>
		/// The queried data model's local name.
		/// </summary>
		[NonSerialized]
		private string targetQueryLocalName;

		/// <summary>
		/// Gets or sets a value indicating whether
		/// target queries are passed.
		/// </summary>
		[NonSerialized]
		private bool targetQueryParsed;


		/// <summary>
		/// Gets or sets an expression that identifies target query from the current data model.
		/// </summary>
		[Editor("SelleZo.Sequence.Design.Web.UI.Editors.DataActivityQueryWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor)),
		 RsDisplayName("CmDataActivityTargetQuery"), RsCategory("CmActivityDataCategory"),
		 ExpressionValidation(IsRequired = true),
		 BasicUIBrowsable(true)]
		public SqExpression TargetQuery
		{
			get { return Get<SqExpression>("TargetQuery"); }
			set { Set<SqExpression>("TargetQuery", value); }
		}


		protected override void Execute(ActivityExecutionContext ctx)
		{
			ActivityInstance instance = ctx.CurrentInstance;
			// Only a Created instance does any work; other statuses leave the instance untouched
			// apart from SetModified.
			if (instance.Status == ActivityInstanceStatus.Created)
			{
				try
				{
					// Parse the current target query.
					this.EnsureTargetQuery();


					///
					/// Get the selected query to delete from.
					/// 
					RuntimeExpression runtimeContext = RuntimeExpression.Create(instance);
					// The result may be a sequence of rows, a single row or null, and the next
					// lines handle all three.
					Object invocationResult = TargetQuery.Invoke(ThrowOnErrorInvoking, runtimeContext);
					IEnumerable<IDataRow> rows = invocationResult as IEnumerable<IDataRow>;
					if (rows == null)
					{
						// A null result becomes an empty array, so nothing is deleted but
						// SubmitChanges still runs and the instance is marked Executed. A single
						// row becomes a one-element array. Any other non-row value fails the cast
						// with InvalidCastException.
						rows = invocationResult == null ? new IDataRow[0] : new IDataRow[] { (IDataRow)invocationResult };
					}


					// Depends on targetActivityId being set by EnsureTargetQuery above.
					using (DataContext context = DataContextManager.CreateDataContext((this.Workflow.GetActivity(this.targetActivityId) as IEntityBoundActivity).DataModel, ctx.WorkflowInstance.Engine))
					{
						IDataTable table = context.GetDataTable(this.targetQueryName);

						int rowsCount = 0;
						// TakeWhile checks the limit before each row, and the closure sees the
						// rowsCount updated in the loop body. With the default limit of 20, rows 1
						// to 20 pass while rowsCount is 0 to 19. At row 21 rowsCount is 20, so the
						// loop stops, or throws if FailOnMaximumRows is set.
						foreach (IDataRow row in rows
							.TakeWhile(r => CanProcessNextRow(rowsCount)))
						{
							rowsCount++;

							// The rows come from the expression result rather than this context,
							// so each one is attached to the table before being queued for
							// deletion.
							table.Attach(row);
							table.DeleteOnSubmit(row);
						}

						// Deletions are only queued until SubmitChanges. If it throws, the scope
						// is disposed without Complete.
						using (TransactionScope scope = CreateTransactionScope())
						{
							context.SubmitChanges();
							scope.Complete();
						}

						if (DiagnosticUtility.Runtime.ShouldTraceInformation)
						{
							// Reports how many rows were queued, which never exceeds
							// MaximumRowsToProcess.
							DiagnosticUtility.Runtime.TraceInformation(Rs.TraceDataDeleteInformation, rowsCount, this.targetQueryName);
						}
					}

					instance.SetStatus(ActivityInstanceStatus.Executed);
				}
				finally
				{
					instance.SetModified();
				}
			}
		}


		/// <summary>
		/// Checks the flag once without the lock and again inside it, so that concurrent callers
		/// parse the expression only once.
		/// </summary>
		private void EnsureTargetQuery()
		{
			if (this.targetQueryParsed)
				return;

			lock (this.SyncRoot)
			{
				if (this.targetQueryParsed)
					return;

				ExpressionParseContext parseContext = ExpressionParseContext.Create(this);
				Expression parsedExpression = this.TargetQuery.Parse(parseContext).Body;

				// Scope.Find walks the parsed expression to the activity and the EntityQuery it
				// refers to.
				IEntityBoundActivity parentActivity = (parseContext.Scope.Find(parsedExpression, typeof(Activity)) as IEntityBoundActivity);
				EntityQuery parentQuery = (parseContext.Scope.Find(parsedExpression, typeof(EntityQuery)) as EntityQuery);

				this.targetActivityId = parentActivity.Id;
				this.targetQueryLocalName = parentQuery.Name.LocalName;
				this.targetQueryName = (string)parentQuery.Name;

				// The flag is set only after all three fields are filled. Because these fields are
				// NonSerialized, a deserialized activity starts unparsed and parses again.
				this.targetQueryParsed = true;
			}
		}

	}
}
