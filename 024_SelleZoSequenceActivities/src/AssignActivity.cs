/*
 * Runs a list of assignment expressions for a newly created activity instance and then marks that
 * instance as executed. Execute builds an AssignContext from a RuntimeExpression over the current
 * instance plus the execution context, and passes it with ThrowOnErrorInvoking to the Assignments
 * collection. The context is disposed before the status changes. Assignments, the error flag and
 * the compensating-activity reference are all kept in the element's keyed property store through
 * Get, Set and GetOrCreate.
 */
namespace SelleZo.Sequence.Activities
{

	using SelleZo.Sequence;
	using System;
	using System.ComponentModel;
	using System.Drawing;
    using SelleZo.Sequence.ComponentModel;
	using SelleZo.Sequence.Expressions;
	using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Activities.ComponentModel;

	[Serializable]
	[ActivityMetadata("{cd507537-b894-4bda-b4b1-d5e6543458a5}"),
	 RsDisplayName("CmAssignActivityDisplayName"),
	 RsCategory("CmServerSideSection"),
	 ActivityImage("AssignActivity.png"),
	 RsDescription("CmAssignActivityDescription"),
     Designer("SelleZo.Sequence.Design.Web.UI.Activities.Assign.AssignActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
	   typeof(IWebWorkflowElementDesigner)),
	 TypeDescriptionProvider(typeof(ActivityTypeDescriptionProvider<AssignActivity>)),
	 ToolboxBitmap(typeof(AssignActivity), "Toolbox.Bitmaps.AssignActivity.bmp"),
	 ValidationProvider(typeof(AssignActivityValidationProvider)),
	 ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]

	public sealed class AssignActivity : OperationalActivity, ICompensatableActivity
	{
		public AssignActivity()
		{

		}

		[Editor("SelleZo.Sequence.Design.Web.UI.Editors.ActivityDetailsWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor)),
		 BasicUIBrowsable(true)]
		public AssignExpressionCollection Assignments
		{
			// GetOrCreate reads the "Assignments" key, so callers get a collection without having
			// to assign one first.
			get { return GetOrCreate<AssignExpressionCollection>("Assignments"); }
		}

		[BasicUIBrowsable(true)]
		public bool ThrowOnErrorInvoking
		{
			// Unset means false; the value goes straight to Assignments.Invoke for each execution.
			get { return Get("ThrowOnErrorInvoking", false); }
			set { Set("ThrowOnErrorInvoking", value); }
		}


		[Browsable(false), IgnoreValidation]
		public override DbDataSourceDefinition DataSource
		{
			// The activity reads no database source, so both this property and CreateDataSource
			// yield null.
			get { return null; }
		}

		/// <summary>
		/// Runs only for a new (Created) instance, so a re-entered or executed instance does
		/// nothing.
		/// </summary>
		protected override void Execute(ActivityExecutionContext ctx)
		{

			ActivityInstance instance = ctx.CurrentInstance;
			if (instance.Status == ActivityInstanceStatus.Created)
			{
				try
				{
					// The using block disposes the context even when an assignment throws.
					using (AssignContext context = new AssignContext(
						RuntimeExpression.Create(instance), ctx))
						Assignments.Invoke(context, ThrowOnErrorInvoking);

					// Reached only if every assignment returned; on an exception the instance
					// stays Created.
					instance.SetStatus(ActivityInstanceStatus.Executed);
				}
				finally
				{
					// Runs on success and on failure alike, so the instance is flagged as changed
					// in both cases.
					instance.SetModified();
				}
			}
		}


		protected override DbDataSourceDefinition CreateDataSource()
		{
			return null;
		}


		[Browsable(false)]
		public bool HasCompensatingActivity
		{
			// True only once a reference has been stored under "CompensatingActivity".
			get { return CompensatingActivity != null; }
		}


		[Browsable(false)]
		public ActivityReference CompensatingActivity
		{
			get { return Get<ActivityReference>("CompensatingActivity"); }
			set { Set("CompensatingActivity", value); }
		}

	}
}
