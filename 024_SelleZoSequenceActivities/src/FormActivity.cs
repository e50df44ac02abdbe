/*
 * Defines a workflow activity that blocks until a user works on a form, and it keeps all its
 * settings in the activity's property bag through Get, Set and GetOrCreate. At design time it
 * manages which form the activity uses (a new form, a copy, or an existing one) and which data
 * source it uses. It also holds tabs that point at other form activities. When the activity is
 * removed, its form is dropped from the workflow if no other form activity still uses it. At run
 * time, Execute moves a new instance to Pending, first copying data from a source workflow
 * instance through FormActivityInstanceDuplicator when duplication applies. Later calls write
 * submitted data through FormActivityDataSource and can mark the instance completed. The
 * authorization extension can lower FullControl to Read, and the blocking flag is fixed at true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;

using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Activities.Utility;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;

namespace SelleZo.Sequence.Activities
{
    [System.Serializable]
	[ActivityMetadata( "{4408a8f5-4d83-4c00-a650-9f13f4b31e51}" )]
	[DebuggingTypeDescriptionProvider( "SelleZo.Sequence.Diagnostics.ComponentModel.FormActivityDebuggingTypeDescriptionProvider, SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1" )]
	[RsDisplayName( "CmFormActivityDisplayName" )]
	[RsCategory( "CmHumanActivitiesSection" )]
	[FormActivityImage( "FormOld.png", "MultiFormOld.png" )]
	[TypeDescriptionProvider( typeof( ActivityTypeDescriptionProvider<FormActivity> ) )]
	[ValidationProvider( typeof( FormActivityValidationProvider ) )]
	[ToolboxBitmap( typeof( FormActivity ), "Toolbox.Bitmaps.FormActivity.bmp" )]
	[ToolboxItem( false )]
	[ComponentController( "SelleZo.Sequence.Client.Controllers.FormActivityControllerFactoryBuilder", "SelleZo.Sequence.Client.Controllers.IControllerFactoryBuilder" )]
	public class FormActivity : OperationalActivity, IBlockingActivity, IFormActivity, IActivityAuthorizationExtension
	{
		protected internal const string ValueColumnSuffix = ".value";

		public FormActivity()
			: base()
		{
		}

		[BasicUIBrowsable( true )]
		[RsCategory( "CmActivityDataCategory" )]
		[RsDisplayName( "CmFormActivityDataMode" )]
		public FormActivityDataMode DataMode
		{
			get { return Get<FormActivityDataMode>( "DataMode" ); }
			set
			{
				// The value is stored before OnDataModeChanged runs, because that method reads
				// DataMode back to choose the secondary key fields.
				Set( "DataMode", value );
				OnDataModeChanged();
			}
		}

        [Browsable(true)]
        [BasicUIBrowsable(true)]
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.FormActivityDataSourceWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
        public override DbDataSourceDefinition DataSource
        {
            // The DataSource property has no setter; ReplaceDataSource changes it by writing the
            // same "DataSource" key.
            get
            {
                return Get<DbDataSourceDefinition>("DataSource");
            }
        }

        [BasicUIBrowsable( true )]
        [RsCategory( "CmFormCategory" )]
        [RsDisplayName( "CmFormActivityTabsDisplayName" )]
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.FormActivityTabsWebUITypeEditor, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
            typeof(IWebUITypeEditor))]
        public ActivityReferenceCollection Tabs
        {
            get { return GetOrCreate<ActivityReferenceCollection>( "Tabs" ); }
            set { Set( "Tabs", value ); }
        }

        [Browsable( false )]
		public FormReference FormRef
		{
			get { return GetOrCreate<FormReference>( "FormRef" ); }
			set { Set( "FormRef", value ); }
		}

		[BasicUIBrowsable( true )]
		[RsCategory( "CmActivityGeneralCategory" )]
		[RsDisplayName( "CmFormDisplayName" )]
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.FormActivityFormWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
            typeof(IWebUITypeEditor))]
        public Form Form
        {
            // Form is resolved through FormRef and can be null, which OnRemoved and
            // EnumerateDataSourcesRecursive both allow for.
            get { return FormRef.Form; }
        }

        [Browsable(false)]
		public bool AllowCustomizedView
		{
			get { return Get<bool>( "AllowCustomizedView" ); }
			set { Set( "AllowCustomizedView", value ); }
		}

		[Browsable( false )]
		public bool AllowDuplication
		{
			// This reads false when nothing has been stored; Execute checks it only on the first
			// run of an instance.
			get { return Get<bool>( "AllowDuplication", false ); }
			set { Set( "AllowDuplication", value ); }
		}		

		public override ActivityView GetView()
		{
			return new FormActivityView( this );
		}

		public void ExportData()
		{
		}

		public void ImportData()
		{
		}

		/// <summary>
		/// NewForm and Duplicate both add a fresh form to Workflow.Forms and point FormRef at its
		/// Id, while UseExisting only repoints FormRef. NewForm ignores formReference. Any other
		/// value leaves FormRef unchanged, and the previously referenced form is not removed here.
		/// </summary>
		public void ReplaceForm( FormActivityFormReplaceType formReplaceType, FormReference formReference )
		{
			Form editedForm;

			switch( formReplaceType )
			{
				case FormActivityFormReplaceType.NewForm:
					editedForm = new Form();
					FormRef = new FormReference(editedForm.Id);
					Workflow.Forms.Add( editedForm );
					break;
				case FormActivityFormReplaceType.Duplicate:
                    // The form that formReference points to is copied under its own title, so the
                    // copy becomes a separate form with a new Id.
                    editedForm = (Form)new WorkflowElementDuplicator(Workflow.GetForm(formReference)).Duplicate(Workflow.GetForm(formReference).Title);
					FormRef = new FormReference(editedForm.Id);
					Workflow.Forms.Add( editedForm );
					break;
				case FormActivityFormReplaceType.UseExisting:
					FormRef = formReference;
					break;
			}
		}

		/// <summary>
		/// Replaces the Data source with specified one.  Resets the schema name to [dbo].
		/// </summary>
		/// <param name="dataSource">Data source to use.</param>
		public void ReplaceDataSource( DbDataSourceDefinition dataSource )
		{
			Guard.ArgumentNotNull( "dataSource", dataSource );

			// Only table definitions carry a schema name; any other DbDataSourceDefinition is
			// stored exactly as given.
			if (dataSource is DbTableDataSourceDefinition)
			{
				(dataSource as DbTableDataSourceDefinition).SchemaName = "dbo";
			}

			Set( "DataSource", dataSource );
		}

		protected override void OnRemoved()
		{
			base.OnRemoved();

			// The query excludes this activity by Id and is deferred, so it is evaluated once for
			// Any and again for the foreach loop.
			var formActivities = Workflow.Activities.OfType<FormActivity>().Where( fa => fa.Id != Id );
			// Remove from workflow FormRefs where no other activitie uses it. 
			if( !formActivities.Any( fa => fa.FormRef.ToId == FormRef.ToId ) && Form != null )
				Workflow.Forms.Remove( Form );
			// Remove FormActisity tab from another FormActivities.
			foreach( var formActivity in formActivities )
			{
				// Tabs hold references to activities by Id, so every remaining form activity that
				// lists this one as a tab loses that entry and no tab is left pointing at a
				// removed activity.
				if( formActivity.Tabs.FirstOrDefault( ar => ar.ToId == Id ) != null )
					formActivity.Tabs.Remove( Id );
			}
		}

        /// <summary>
        /// The result is the base list followed by the data sources of subform fields, collected
        /// depth-first. For example, a form with subform A that contains subform B yields the base
        /// sources, then A's, then B's.
        /// </summary>
        protected override IEnumerable<DbDataSourceDefinition> EnumerateDataSources()
        {
            var dataSources = base.EnumerateDataSources().ToList();
            EnumerateDataSourcesRecursive(dataSources, Form);
            return dataSources;
        }
		
        private void EnumerateDataSourcesRecursive(IList<DbDataSourceDefinition> dataSources, Form form)
        {
            // Recursion ends here when a subform field has no Subform.
            if (form == null)
                return;

            foreach (SubformField subform in form.Fields.OfType<SubformField>())
            {
                // A subform whose data source is not a DbDataSourceDefinition adds nothing, but
                // its nested subforms are still walked.
                var ds = subform.DataSource as DbDataSourceDefinition;
                if (ds != null)
                    dataSources.Add(ds);

                EnumerateDataSourcesRecursive(dataSources, subform.Subform);
            }
        }

		private void OnDataModeChanged()
		{
			// This only acts on table sources that use the default connection and that have both a
			// fldAIId and a fldIActId column, with names compared case-insensitively. In
			// CreateNewRecord mode the secondary key becomes fldAIId; in every other mode it is
			// cleared to null.
			var tableDataSource = DataSource as DbTableDataSourceDefinition;

			if( tableDataSource != null && tableDataSource.UseDefaultConnection )
			{
				if( tableDataSource.TableSchema.Columns.FirstOrDefault( c => string.Compare( c.ColumnName, "fldAIId", StringComparison.InvariantCultureIgnoreCase ) == 0 ) != null )
				{
					if( tableDataSource.TableSchema.Columns.FirstOrDefault( c => string.Compare( c.ColumnName, "fldIActId", StringComparison.InvariantCultureIgnoreCase ) == 0 ) != null )
						tableDataSource.SecondaryKeyFields = DataMode == FormActivityDataMode.CreateNewRecord ? new string[] { "fldAIId" } : null;
				}
			}
		}


		#region Execution

		/// <summary>
		/// The first call moves the instance from Created to Pending and returns. Later calls
		/// only act on FormActivityDataSourceUpdateArguments input.
		/// </summary>
		protected override void Execute( ActivityExecutionContext ctx )
		{
			var activityInstance = ctx.CurrentInstance;

			if( activityInstance.Status == ActivityInstanceStatus.Created )
			{
				if( AllowDuplication )
				{
					// Data is copied only when duplication is enabled on the activity and the
					// workflow instance records the id it was duplicated from; the status then
					// moves to Pending either way.
					if( activityInstance.WorkflowInstance.DuplicatedFromWorkflowInstanceId.HasValue )
					{
						DuplicateActivity(ctx);
					}
				}

				activityInstance.SetStatus( ActivityInstanceStatus.Pending );

				return;
			}

			var updateArguments = ctx.InputData as FormActivityDataSourceUpdateArguments;

			if( updateArguments != null )
			{
				try
				{
					if( updateArguments.Data != null )
					{
						// A new data source is built for each submission, bound to this instance
						// and to an attachments manager created from Context.
						var formDataSource = new FormActivityDataSource( activityInstance, AttachmentsManager.Create( Context ) );

						formDataSource.UpdateInternal( updateArguments.Data );
					}

					// Completion is only applied from Pending, so a repeated submit after
					// completion does not change the status again.
					if( updateArguments.SetCompleted && activityInstance.Status == ActivityInstanceStatus.Pending )
						activityInstance.SetStatus( ActivityInstanceStatus.Completed );
				}
				finally
				{
					// The instance is flagged as modified even when UpdateInternal throws; the
					// exception still propagates to the caller.
					activityInstance.SetModified();
				}
			}
		}

        private void DuplicateActivity(ActivityExecutionContext ctx)
		{
			// The depth of 3 is checked before it is lowered for each nested level, so the root form
			// and one level of nested subforms are copied.
			var formInstanceActivityDuplicator = new FormActivityInstanceDuplicator(
				this.GetSystemTableDataSourceDefinition( "463FCF67-0419-4363-98C5-F13745EC79D2" ),
				3,
				ctx.WorkflowInstance.Engine,
				ctx.WorkflowInstance.DuplicatedFromWorkflowInstanceId.GetValueOrDefault());
			// RequiresNew gives the copy its own transaction, separate from any ambient one. It
			// commits only if Duplicate returns without throwing.
			using( var t = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
			{
				var result = formInstanceActivityDuplicator.Duplicate(ctx.CurrentInstance, this);
				t.Complete();
			}
		}

		/// <summary>
		/// Nothing happens when the instance has no data key. Otherwise a one-row FormInstance of
		/// Form is marked Delete with that key and sent through the same UpdateInternal path that
		/// submissions use.
		/// </summary>
		protected override void DeleteInstanceData(ActivityInstance activityInstance)
		{
			if (activityInstance.DataKeyValue != null)
			{
				var formDataSource = new FormActivityDataSource(activityInstance,
					AttachmentsManager.Create(Context));

				var frm = new FormInstance(Form);
				var row = frm.NewRow();
				row.ActionType = FormInstanceRowActionType.Delete;
				row.UniqueDataKey = activityInstance.DataKeyValue;

				formDataSource.UpdateInternal(frm);
			}

		}

		protected override IEnumerable<IPersistenceManager> GetPersistanceManagers()
		{
			return new IPersistenceManager[]
			{
				new FormActivityPersistenceManager( this ),
			};
		}

		#endregion

		#region IBlockingActivity Members

		bool IBlockingActivity.IsBlocking
		{
			get { return true; }
			// The activity always reports itself as blocking, and any attempt to change this goes
			// to ThrowUtil.
			set { ThrowUtil.CannotModifyPropertyValue( "IsBlocking" ); }
		}

		#endregion

		#region IFormActivity Members

		Form IFormActivity.Form
		{
			get { return Form; }
		}

		/// <summary>
		/// A data source is returned only for exactly one argument that is an ActivityInstance; any
		/// other argument list yields null. Unlike Execute, no attachments manager is passed here.
		/// </summary>
		FormDataSource IFormActivity.GetFormDataSource( params object[] args )
		{
			if( args.Length == 1 && args[ 0 ] is ActivityInstance )
				return new FormActivityDataSource( (ActivityInstance)args[ 0 ] );

			return null;
		}

		#endregion

		#region IActivityAuthorizationExtension Members

		ActivityPermissionAccess IActivityAuthorizationExtension.GetPermissionAccess( ActivityInstance activityInstance, int userId, ActivityPermissionAccess permission )
		{
			// In organization-based mode, modify access is reduced to read for anyone except the
			// user who created the instance; every other request is returned unchanged.
			if( permission == ActivityPermissionAccess.FullControl &&
				activityInstance.WorkflowInstance.AuthorizationContext.AuthorizationMode == WorkflowSpaceAuthorizationMode.OrganizationBased &&
				userId != activityInstance.CreatedById )
				return ActivityPermissionAccess.Read;

			return permission;
		}

		/// <summary>
		/// For message instances the requested permission is passed back unchanged.
		/// </summary>
		ActivityPermissionAccess IActivityAuthorizationExtension.GetPermissionAccess( MessageInstance messageInstance, int userId, ActivityPermissionAccess permission )
		{
			return permission;
		}

		void IActivityAuthorizationExtension.UpdateRoleAssignments( RoleBindingSet roleBindings, ActivityInstance activityInstance )
		{
			// Role assignments are handled entirely by DefaultFormActivityAuthorization.
			DefaultFormActivityAuthorization.UpdateRoleAssignments( roleBindings, activityInstance );
		}

		#endregion
	}
}
