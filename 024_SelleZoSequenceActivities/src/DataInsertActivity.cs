/*
 * Inserts new rows into a named query of another activity's data model, creating one row per
 * record read from the SourceQuery result. Execute first resolves the target query's qualified
 * name through EnsureTargetQuery, which caches it once per activity object. For a Created instance
 * with at least one field mapping, it evaluates SourceQuery and wraps the result in a reader. For
 * each record up to the row limit, it fills every mapped field from that mapping's value
 * expression, evaluated against the reader's current record. The new rows are then submitted
 * inside the transaction scope from the base class.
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
	using SelleZo.Sequence.Activities.ComponentModel;

	/// <summary>
	/// This activity allows you to insert rows in the specified data-source.
	/// </summary>
	[Serializable]
	[RsDisplayName("CmDataInsertActivityName"),
	 RsCategory("CmDataSection"),
	 Designer("SelleZo.Sequence.Design.Web.UI.Activities.Data.DataInsertActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebWorkflowElementDesigner)),
	 ActivityImage("DataInsertActivity.png"),
	 ActivityMetadata("{4DF2119E-1C1B-4C69-A464-C4C1923ED859}", "Data Insert"),
	 RsDescription("CmDataInsertActivityDescription"),
	 ToolboxBitmap(typeof(DataInsertActivity), "Toolbox.Bitmaps.DataInsertActivity.bmp"),
	 TypeDescriptionProvider(typeof(ActivityTypeDescriptionProvider<DataInsertActivity>)),
	 ValidationProvider(typeof(DataInsertActivityValidationProvider))]

	public sealed class DataInsertActivity : DataManipulationActivity
	{
		/// <summary>
		/// Holds the qualified query name that EnsureTargetQuery resolves from TargetQueryName. It
		/// is recomputed after deserialization.
		/// </summary>
		[NonSerialized]
		String targetQueryName;

		[NonSerialized]
		bool targetQueryParsed;


		[Browsable(false), Required]
		public ActivityReference TargetActivity
		{
			get { return Get<ActivityReference>("TargetActivity"); }
			set { Set("TargetActivity", value); }
		}


		[Browsable(false), Required]
		public String TargetQueryName
		{
			get { return Get<String>("TargetQueryName"); }
			set { Set("TargetQueryName", value); }
		}


		[RsCategory("CmActivityDataCategory"),
		 RsDisplayName("CmDataActivitySourceQuery"),
		 ExpressionValidation(IsRequired = true),
		 BasicUIBrowsable(true)]
		public SqExpression SourceQuery
		{
			get { return Get<SqExpression>("SourceQuery"); }
			set { Set("SourceQuery", value); }
		}


		[RsCategory("CmActivityDataCategory"),
		 RsDisplayName("CmDataActivityMapping"),
		 Editor("SelleZo.Sequence.Design.Web.UI.Editors.DataActivityQueryWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor)),
		 BasicUIBrowsable(true)]
		public DataActivityQueryFieldAssignmentCollection QueryFieldAssignments
		{
			get { return GetOrCreate<DataActivityQueryFieldAssignmentCollection>("QueryFieldAssignments"); }
		}


		protected override void Execute(ActivityExecutionContext ctx)
		{
			ActivityInstance instance = ctx.CurrentInstance;
			try
			{
				// Runs before the status check, so the name is resolved, and may throw, even for
				// an instance that has already executed.
				this.EnsureTargetQuery(ctx.WorkflowInstance.Engine);

				// With no field mappings nothing is inserted, yet the instance is still marked
				// Executed below.
				if (instance.Status == ActivityInstanceStatus.Created && this.QueryFieldAssignments.Count > 0)
				{
					RuntimeExpression runtimeContext = RuntimeExpression.Create(instance);
					Object invocResult = SourceQuery.Invoke(ThrowOnErrorInvoking, runtimeContext);

					// A null source result skips the data context entirely.
					if (invocResult != null)
					{
						IEntityBoundActivity targetActivity = this.Workflow.GetActivity(this.TargetActivity.ToId) as IEntityBoundActivity;

						using (DataContext dataContext = DataContextManager.CreateDataContext(targetActivity.DataModel, ctx.WorkflowInstance.Engine))
						{
							IDataTable targetTable = dataContext.GetDataTable(this.targetQueryName);

							// SourceQuery is parsed again on every call to find the EntityQuery
							// that describes the shape of the result for the reader.
							ExpressionParseContext parseContext = ExpressionParseContext.Create(this);
							Expression parsedExpression = this.SourceQuery.Parse(parseContext).Body;
							EntityQuery query = parseContext.Scope.Find(parsedExpression, typeof(EntityQuery)) as EntityQuery;

							DataActivityEntityQueryMethodDataReader reader = new DataActivityEntityQueryMethodDataReader(invocResult, query);
							// This second context exposes the reader's current record to the field
							// value expressions.
							RuntimeExpression readerRuntimeContext = RuntimeExpression.Create(instance, reader);

							int rowsCount = 0;
							// MoveNext runs before the limit check. With a limit of 20 and 21
							// records, the 21st record is read and then the loop stops or throws.
							// With exactly 20 records, MoveNext returns false and no exception is
							// raised.
							while (reader.MoveNext() && CanProcessNextRow(rowsCount))
							{
								rowsCount++;

								IDataRow row = targetTable.CreateRow();
								foreach (DataActivityQueryFieldAssignment a in this.QueryFieldAssignments)
								{
									// Mappings are applied in collection order, and each value
									// expression is evaluated again for every record.
									row.SetField(a.FieldName, a.Value.Invoke(ThrowOnErrorInvoking, readerRuntimeContext));
								}
								targetTable.InsertOnSubmit(row);
							}

							using (TransactionScope scope = CreateTransactionScope())
							{
								dataContext.SubmitChanges();
								scope.Complete();
							}

							if (DiagnosticUtility.Runtime.ShouldTraceInformation)
							{
								DiagnosticUtility.Runtime.TraceInformation(Rs.TraceDataInsertInformation, rowsCount, this.targetQueryName);
							}

						}
					}
				}

				// Reached for any status, so an instance that is not Created is set to Executed
				// again.
				instance.SetStatus(ActivityInstanceStatus.Executed);
			}
			finally
			{
				instance.SetModified();
			}
		}


		/// <summary>
		/// Uses the same double-checked lock as the delete activity, and takes the entity model
		/// workspace from the engine passed in as the provider.
		/// </summary>
		private void EnsureTargetQuery(IServiceProvider provider)
		{
			if (this.targetQueryParsed)
				return;

			lock (this.SyncRoot)
			{
				if (this.targetQueryParsed)
					return;

				IEntityBoundActivity activity = (this.TargetActivity.Activity as IEntityBoundActivity);

				IEntityModelWorkspace service = (IEntityModelWorkspace)provider.GetService(typeof(IEntityModelWorkspace));
				EntityModel model = activity.DataModel.EntityModelFactory.GetModel(service);

				EntityQuery query;

				// For example, "ref:Sales/Orders" gives seperator 9, containerName "Sales" and
				// queryName "Orders". The container is then looked up as "ref:Sales".
				if (this.TargetQueryName.StartsWith("ref:"))
				{
					Int32 seperator = this.TargetQueryName.IndexOf('/');
					String containerName = this.TargetQueryName.Substring(4, seperator - 4);
					String queryName = this.TargetQueryName.Substring(seperator + 1);

					query = model.GetContainer((EntityNamespace)("ref:" + containerName)).GetQuery(queryName);
				}
				else
				{
					// A name without the prefix is looked up in the container named by the target
					// data model's own entity namespace.
					query = model.GetContainer((EntityNamespace)activity.DataModel.EntityModelNamespace).GetQuery(this.TargetQueryName);
				}

				// The query's qualified name is what GetDataTable receives in Execute.
				this.targetQueryName = (string)query.Name;

				this.targetQueryParsed = true;
			}
		}

		public DataInsertActivity()
		{
		}
	}
}
