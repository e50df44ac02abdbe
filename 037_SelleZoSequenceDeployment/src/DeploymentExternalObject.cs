/*
 * Represents an external object that belongs to a workflow, and loads such objects from the system
 * data table keyed by TableDataSourceGuid through a SystemDataManager. Both static lookups fetch
 * the whole table through the private helper and filter its rows in memory with LINQ, one by
 * fldGuid and one by fldTWfGuid. Each matching row becomes an object through the six-argument
 * constructor. The DataBinding column names on the properties match the columns those lookups
 * read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment
{
	public sealed class DeploymentExternalObject : ISystemDefinitionObject
	{
		/// <summary>
		/// Id, workflow id and type are fixed at construction; only name, description and path have
		/// setters.
		/// </summary>
		private Guid id;
		private Guid workflowId;
		private ExternalObjectType externalObjectType;
		private string name;
		private string description;
		private string path;

		/// <summary>
		/// Key passed to SystemDataManager.GetDataTable to select the table that holds external
		/// object rows.
		/// </summary>
		public static readonly Guid TableDataSourceGuid = new Guid("4268360B-455C-4b12-A80E-DBE4AA83E3C1");

		public DeploymentExternalObject(Guid id, Guid workflowId, ExternalObjectType externalObjectType, string name)
		{
			this.id = id;
			this.workflowId = workflowId;
			this.externalObjectType = externalObjectType;
			this.name = name;
		}

		/// <summary>
		/// The constructors chain, so description and path stay null unless a longer overload
		/// supplies them.
		/// </summary>
		public DeploymentExternalObject(Guid id, Guid workflowId, ExternalObjectType externalObjectType, string name, string description) : this(id, workflowId, externalObjectType, name)
		{
			this.description = description;
		}

		public DeploymentExternalObject(Guid id, Guid workflowId, ExternalObjectType externalObjectType, string name,
			string description, string path) : this(id, workflowId, externalObjectType, name, description)
		{
			this.path = path;
		}

		[DataBinding("fldGuid")]
		public Guid Id => id;

		[DataBinding("fldTWfGuid")]
		public Guid WorkflowId => workflowId;

		[DataBinding("fldType")]
		public ExternalObjectType ExternalObjectType => externalObjectType;

		[DataBinding("fldName")]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		[DataBinding("fldDescription")]
		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		[DataBinding("fldPath")]
		public string Path
		{
			get { return path; }
			set { path = value; }
		}

		public static DeploymentExternalObject GetDeploymentExternalObject(SystemDataManager dataManager, Guid id)
		{
			Guard.ArgumentNotNull(nameof(dataManager), dataManager);

			DataTable dataTable = GetDeploymentExternalObjectDataTable(dataManager);
			
			// The result is null when the table is null or empty, or when no row's fldGuid equals
			// id; if several rows share the id, the first in table order wins.
			if (dataTable != null && dataTable.Rows.Count > 0)
			{
				DataRow r = dataTable.AsEnumerable().FirstOrDefault(dr => dr.Field<Guid>("fldGuid") == id);

				if (r != null)
				{
					DeploymentExternalObject dp = new DeploymentExternalObject(r.Field<Guid>("fldGuid"),
						r.Field<Guid>("fldTWfGuid"), r.Field<ExternalObjectType>("fldType"), r.Field<string>("fldName"),r.Field<string>("fldDescription"), r.Field<string>("fldPath"));
					return dp;
				}
			}

			return null;
		}

		public static IEnumerable<DeploymentExternalObject> GetDeploymentExternalObjects(SystemDataManager dataManager, Guid workflowId)
		{
			Guard.ArgumentNotNull(nameof(dataManager), dataManager);

			DataTable dataTable = GetDeploymentExternalObjectDataTable(dataManager);
			// Only a null table gives null; a table with no rows for workflowId gives an empty
			// list, filled at once rather than returned as a lazy query.
			if (dataTable != null)
			{
				IList<DeploymentExternalObject> dpList = new List<DeploymentExternalObject>();
				IEnumerable<DataRow> rows = dataTable.AsEnumerable().Where(dr => dr.Field<Guid>("fldTWfGuid") == workflowId);

				foreach (DataRow r in rows)
				{
					DeploymentExternalObject dp = new DeploymentExternalObject(r.Field<Guid>("fldGuid"),
						r.Field<Guid>("fldTWfGuid"), r.Field<ExternalObjectType>("fldType"), r.Field<string>("fldName"), r.Field<string>("fldDescription"), r.Field<string>("fldPath"));
					dpList.Add(dp);
				}

				return dpList;
			}

			return null;
		}

		private static DataTable GetDeploymentExternalObjectDataTable(SystemDataManager dataManager)
		{
			// GetDataTable takes the table as an out parameter, so whatever the call assigns
			// replaces this instance.
			DataTable table = new DataTable();
			dataManager.GetDataTable(TableDataSourceGuid, out table);
			return table;
		}
	}
}
