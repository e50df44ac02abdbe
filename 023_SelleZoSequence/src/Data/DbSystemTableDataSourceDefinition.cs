using System;
using System.Data;
using System.Transactions;

using SelleZo.Sequence;
using SelleZo.Sequence.Specialized;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Xrm;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Processes;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Data
{
	[Serializable]
	public class DbSystemTableDataSourceDefinition : DbPredefinedDataSourceDefinition
	{
		#region System Table GUIDs
		// KeyFields: IWfId, AIId
		// Usage:  Record of the returned XML responses returned by inmEvents.
		public const string TableXmlMessage = "5CB15E72-C42C-4b8d-BDCB-2AE9FA8A90DF";

		public const string TableEmployees = "F7FA5242-3422-4B64-A445-25DB3BAAD76D";

		public const string TableAttachments = "463FCF67-0419-4363-98C5-F13745EC79D2";

		// KeyFields: Context, IWfId, IActId
		// Usage: Store an instance of an object by its context.
		public const string TableExtraObjects = "4268360B-455C-4b12-A80E-DBE4AA83E3C1";

		// KeyFields: IWfId
		// Usage: Store statistics for a process instance.
		public const string TableStatistics = "DB8A94B3-0FB0-480d-88BA-50C03331EC72";

		// KeyFields: Context, IWfId, IActId
		// Usage: Table to store the language for a user.
		public const string TableLanguages = "4D72F024-7C31-484a-A82E-C17B0D753132";

		// KeyFields: LinkGuid
		// Usage: Stores data propagations during an XRM execution, which means 
		// that the data is sent to the next XRM data propagator parameters.
		public const string TableDataPropagation = "054D304D-74CD-43e0-A8B2-528AE6233BC3";

		//KeyFields: Id
		public const string ClosedTableDataPropagation = "6F12FB2C-F8F5-4511-9C1A-684373670C5A";

		#region Storage Fields
		/// <summary>
		/// These column names must match the physical column names of the system tables.
		/// </summary>
		public const string FieldDefaultKeyGuid = "fldGuid";
		public const string FieldDefaultKey = "fldId";

		public const string FieldWorkflowInstanceId = "fldIWfId";
		public const string FieldMasterWorkflowInstanceId = "fldMasterIWfId";
		public const string FieldWorkflowId = "fldTWfGuid";
		public const string FieldActivityInstanceId = "fldIActId";
		public const string FieldActivityId = "fldTActGuid";
		public const string FieldMessageInstanceId = "fldAIId";
		public const string FieldXmlResponse = "fldResponse";
		public const string FieldXmlRequest = "fldRequest";
		public const string FieldEmployeeId = "fldEmployeeId";
		public const string FieldName = "fldName";
		public const string FieldLinkGuid = "fldLinkGuid";
		public const string FieldSourceActivityInstanceId = "fldSourceIActId";
		#endregion
		#endregion

		/// <summary>
		/// Not serialized, so it is rebuilt lazily by GetExecutor after deserialization.
		/// </summary>
		[NonSerialized]
		private DbSystemTableDataSourceExecutor executor;

		private ISystemDefinitionView systemDefinitionView;

		private string viewTypeName;
		private string setName;

		/// <summary>
		/// No view type name is stored, so GetSystemDefinitionView always returns null for
		/// instances built this way.
		/// </summary>
		internal DbSystemTableDataSourceDefinition(string[] keyFields, Guid id)
			: base(keyFields, id)
		{
			systemDefinitionView = null;
		}

		internal DbSystemTableDataSourceDefinition(string[] keyFields, Guid id, string viewTypeName)
			: base(keyFields, id)
		{
			this.viewTypeName = viewTypeName;
		}

		#region Properties Overrides

		/// <summary>
		/// Always DataSet; the setter ignores any value assigned to it.
		/// </summary>
		public override DbReturnType ReturnType
		{
			get
			{
				return DbReturnType.DataSet;
			}
			set
			{
				// This can not be overrided
			}
		}

		internal string SetName
		{
			get
			{
				return this.setName;
			}
			set
			{
				this.setName = value;
			}
		}

		#endregion

		public override IDataSourceExecutor GetExecutor()
		{
			if (executor == null)
			{
				// Wraps the table executor from the base class; the cast fails if the base returns
				// any other type.
				executor = new DbSystemTableDataSourceExecutor(this, (IDbTableDataSourceExecutor)base.GetExecutor());
			}
			return executor;
		}

		internal ISystemDefinitionView GetSystemDefinitionView()
		{
			if ((systemDefinitionView == null) && (viewTypeName != null))
			{
				// Type.GetType returns null for an unresolvable name, and CreateInstance then
				// throws. The type also needs a public parameterless constructor.
				Type viewType = Type.GetType(viewTypeName);
				systemDefinitionView = (ISystemDefinitionView)Activator.CreateInstance(viewType);
			}
			return systemDefinitionView;
		}

	}
}
