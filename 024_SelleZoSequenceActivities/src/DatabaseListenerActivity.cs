/*
 * Defines a listener activity that links a workflow step to a row in a database table, and it can
 * block. It uses two data source definitions. The inherited DataSource is the table that HasData
 * reads by key and InsertData writes to. SourceDataSource holds the source query and connection,
 * whose schema the persistence manager reads. Execute moves the activity instance between Created,
 * Pending and Executed, based on IsBlocking, the incoming input and whether a row with the
 * evaluated KeyValue already exists. While the activity is being edited, two handlers keep both
 * data sources on DbReturnType.NonQuery and choose the source command type from its text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Data;
using System.Transactions;

using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Expressions;

using SelleZo.Sequence.Activities.Utility;

namespace SelleZo.Sequence.Activities
{
	[Serializable]
	[ActivityMetadata("{c4c8e72f-0403-45ab-bd0e-ca59c0c10581}", "Listener", false)]
	[RsDisplayName("CmDatabaseListenerActivityDisplayName")]
	[Designer("SelleZo.Sequence.Design.Web.UI.Activities.DatabaseListener.DatabaseListenerActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(SelleZo.Sequence.ComponentModel.IWebWorkflowElementDesigner))]
	[RsCategory("CmIntegrationSection")]
	[ValidationProvider(typeof(DatabaseListenerActivityValidationProvider))]
	[ActivityImage("DatabaseListener.png")]
	[RsDescription("CmDatabaseListenerActivityDescription")]
	[System.Drawing.ToolboxBitmap(typeof(DatabaseListenerActivity), @"Toolbox.Bitmaps.DatabaseListenerActivity.bmp")]
	public sealed class DatabaseListenerActivity : ListenerActivity
	{
		public DatabaseListenerActivity()
			: base()
		{
		}

		[Browsable(true)]
		[DisplayName(@"Data Source")]
		internal DbDataSourceDefinition SourceDataSource
		{
			get
			{
				return GetOrCreate<DbDataSourceDefinition>("SourceDataSource");
			}
		}


		#region Public properties

		[RsCategory(@"CmActivityDataCategory")]
		[RsDisplayName(@"CmConnectionStringName")]
		[Editor("SelleZo.Sequence.Design.Web.UI.Editors.ConnectionStringsWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(SelleZo.Sequence.ComponentModel.IWebUITypeEditor))]
		[BasicUIBrowsable(true)]
		public string ConnectionStringName
		{
			get
			{
				return SourceDataSource.ConnectionName;
			}
			set
			{
				// The default connection name is stored as an empty string, so after setting it
				// the getter returns "" and not the default name.
				SourceDataSource.ConnectionName = value == DbConnectionDefinition.DefaultConnectionName ?
					string.Empty : value;
			}
		}

		[Browsable(false)]
		public string KeyField
		{
			get
			{
				// Only the first key field counts. For KeyFields {"Id","Code"} the getter returns
				// "Id", and it returns null when the array is null or empty, as CreateDataSource
				// leaves it.
				DbTableDataSourceDefinition ds = (DbTableDataSourceDefinition)DataSource;
				if (ds.KeyFields != null && ds.KeyFields.Length > 0)
				{
					return ds.KeyFields[0];
				}
				return null;
			}
			set
			{
				((DbTableDataSourceDefinition)DataSource).KeyFields = new string[] { value };
			}
		}

		[RsCategory(@"CmActivityDataCategory")]
		[RsDisplayName(@"CmDatabaseListenerActivityKeyValue")]
		[ExpressionValidation]
		[BasicUIBrowsable(true)]
		public SqExpression KeyValue
		{
			// HasData evaluates this expression against the activity instance to get the key it
			// looks for in the table.
			get { return Get<SqExpression>(@"KeyValue"); }
			set { Set(@"KeyValue", value); }
		}

		[Browsable(false)]
		public string CommandText
		{
			get
			{
				return SourceDataSource.CommandText;
			}
			set
			{
				// Null is rejected, but an empty string is accepted.
				SelleZo.Sequence.Activities.Utility.Guard.ArgumentNotNull("value", value);
				SourceDataSource.CommandText = value;
			}
		}

		#endregion

		#region Public methods

		public IDataSourceExecutor GetSourceDataSourceExecutor()
		{
			return SourceDataSource.GetExecutor();
		}

		#endregion

		#region Protected methods

		protected override IEnumerable<IPersistenceManager> GetPersistanceManagers()
		{
			yield return new DatabaseListenerActivityPersistenceManager(this);
		}

		/// <summary>
		/// The cast expects the base to create a table definition. Key fields start as null, and
		/// the return type is fixed to NonQuery.
		/// </summary>
		protected override DbDataSourceDefinition CreateDataSource()
		{
			DbTableDataSourceDefinition ds = (DbTableDataSourceDefinition)base.CreateDataSource();
			ds.KeyFields = null;
			ds.ReturnType = DbReturnType.NonQuery;
			return ds;
		}

		protected override void OnCreated()
		{
			base.OnCreated();
			// set data source return type to none
			SourceDataSource.ReturnType = DbReturnType.NonQuery;
			// New instances of this activity block by default, which decides which branches
			// Execute takes.
			IsBlocking = true;
		}

		protected override void OnBeginEdit()
		{
			base.OnBeginEdit();

			// These subscriptions last only for an edit session. OnEndEdit removes the same two
			// handlers, so repeated edits do not pile up duplicate handlers.
			DataSource.PropertyChanged += OnDataSourcePropertyChanged;
			SourceDataSource.PropertyChanged += OnSourceDataSourcePropertyChanged;
		}

		protected override void OnEndEdit()
		{
			base.OnEndEdit();

			DataSource.PropertyChanged -= OnDataSourcePropertyChanged;
			SourceDataSource.PropertyChanged -= OnSourceDataSourcePropertyChanged;
		}

		protected override void Execute(ActivityExecutionContext ctx)
		{
			ActivityInstance activityInstance = ctx.CurrentInstance;
			object inputData = ctx.InputData;

			// Created: a blocking activity linked to the start activity always waits. Otherwise an
			// existing row finishes it at once; a blocking activity with no input waits; anything
			// else stores any input and finishes.
			switch (activityInstance.Status)
			{
				case ActivityInstanceStatus.Created:
					// This check runs before HasData, so an instance in this state never queries
					// the table.
					if (IsBlocking && activityInstance.IsConnectedToStartActivity())
					{
						activityInstance.SetStatus(ActivityInstanceStatus.Pending);
					}
					else if (HasData(activityInstance))
					{
						activityInstance.SetStatus(ActivityInstanceStatus.Executed);
					}
					else if (IsBlocking && inputData == null)
					{
						activityInstance.SetStatus(ActivityInstanceStatus.Pending);
					}
					else
					{
						// A non-blocking instance with null input finishes without inserting
						// anything.
						if (inputData != null)
						{
							InsertData(activityInstance, inputData);
						}
						activityInstance.SetStatus(ActivityInstanceStatus.Executed);
					}
					break;
				case ActivityInstanceStatus.Pending:
					// Without input, a blocking activity stays Pending and is called again
					// later.
					if (inputData != null)
					{
						InsertData(activityInstance, inputData);
						activityInstance.SetStatus(ActivityInstanceStatus.Executed);
					}
					else if (!IsBlocking)
					{
						activityInstance.SetStatus(ActivityInstanceStatus.Executed);
					}
					break;
				case ActivityInstanceStatus.Executed:
				case ActivityInstanceStatus.Completed:
					// After finishing, a non-blocking activity still inserts each new input, while
					// a blocking one ignores it.
					if (!IsBlocking && inputData != null)
					{
						InsertData(activityInstance, inputData);
					}
					break;
				case ActivityInstanceStatus.Deleted:
				case ActivityInstanceStatus.RolledBack:
					break;
			}
		}

		#endregion

		#region Private methods

		private void OnDataSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// DON'T CHANGE THIS, THIS ACTIVITY MUST USE DbReturnType.NonQuery
			if (e.PropertyName == "ReturnType" && DataSource.ReturnType != DbReturnType.NonQuery)
			{
				DataSource.ReturnType = DbReturnType.NonQuery;
			}
		}

		private void OnSourceDataSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "CommandText")
			{
				// The text is split on spaces and commas. "Orders" gives one token and becomes
				// TableDirect, while "SELECT a, b FROM t" gives several tokens and becomes Text.
				// An empty string also gives one token.
				if (SourceDataSource.CommandText.Split(@" ,".ToCharArray()).Length == 1)
				{
					SourceDataSource.CommandType = CommandType.TableDirect;
				}
				else
				{
					SourceDataSource.CommandType = CommandType.Text;
				}
			}

			// DON'T CHANGE THIS, THIS ACTIVITY MUST USE DbReturnType.NonQuery
			if (e.PropertyName == "ReturnType" && SourceDataSource.ReturnType != DbReturnType.NonQuery)
			{
				SourceDataSource.ReturnType = DbReturnType.NonQuery;
			}
		}

		private bool HasData(ActivityInstance activityInstance)
		{
			bool hasData = false;

			try
			{
				// A null key is sent as DBNull.Value. The table executor loads only the matching
				// rows into a new DataTable, and any row found counts as existing data.
				object keyValue = KeyValue.Invoke<object>(activityInstance);

				IDictionary<string, object> parameters = new Dictionary<string, object>();
				parameters[KeyField] = keyValue == null ? DBNull.Value : keyValue;

				IDbTableDataSourceExecutor ex = (IDbTableDataSourceExecutor)DataSource.GetExecutor();
				DataTable dt = new DataTable();
				ex.LoadDataTable(dt, parameters);
				if (dt.Rows.Count > 0)
				{
					activityInstance.DataKeyValue = new DataKey(KeyField, keyValue);
					hasData = true;
				}
			}
			catch
			{
				// On any failure the instance is flagged as modified, and the original exception
				// is rethrown unchanged.
				activityInstance.SetModified();
				throw;
			}

			return hasData;
		}

		private void InsertData(ActivityInstance activityInstance, object inputData)
		{
			try
			{
				IDictionary<string, object> parameters = inputData as IDictionary<string, object>;
				if (parameters == null)
				{
					throw ThrowUtil.ActivityInputDataMustBeOfType(typeof(IDictionary<string, object>));
				}

				object keyValue;
				// TryGetValue leaves keyValue null when the key is missing, so a missing key and
				// an explicit null value are rejected the same way.
				parameters.TryGetValue(KeyField, out keyValue);
				if (keyValue == null)
				{
					throw ThrowUtil.DatabaseListenerActivityKeyFieldValueRequired();
				}

				IDbTableDataSourceExecutor ex = (IDbTableDataSourceExecutor)DataSource.GetExecutor();
				ex.ExecuteInsert(parameters);

				// The key is set on the instance only after ExecuteInsert succeeds.
				activityInstance.DataKeyValue = new DataKey(KeyField, keyValue);
			}
			catch
			{
				activityInstance.SetModified();
				throw;
			}
		}

		#endregion
	}
}
