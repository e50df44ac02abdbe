/*
 * Describes a relation from one data source to the destination resolved by DestinationData,
 * pairing SourceFieldName with DestinationFieldName under a relation type. Every property is
 * stored and read through the base Get and Set using its own name as the key.
 */
#region Using Directives
using System;
using System.Diagnostics.CodeAnalysis;

using SelleZo.Sequence.ComponentModel;
#endregion

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// CanBeSelectedForImport = false keeps relations out of the items offered for selection on
	/// import.
	/// </summary>
	[Serializable]
	[DeploymentActions( CanBeSelectedForImport = false )]
	public class DbDataSourceRelation : WorkflowElement
	{
		public string Name
		{
			get { return this.Get<string>("Name"); }
			set { this.Set<string>("Name", value); }
		}

		public IDataSourceResolver DestinationData
		{
			get { return this.Get<IDataSourceResolver>("DestinationData"); }
			set { this.Set<IDataSourceResolver>("DestinationData", value); }
		}

		public string SourceFieldName
		{
			get { return this.Get<string>("SourceFieldName"); }
			set { this.Set<string>("SourceFieldName", value); }
		}

		public string DestinationFieldName
		{
			get { return this.Get<string>("DestinationFieldName"); }
			set { this.Set<string>("DestinationFieldName", value); }
		}

		public DbDataSourceRelationType DataSourceRelationType
		{
			get { return this.Get<DbDataSourceRelationType>("DataSourceRelationType"); }
			set { this.Set<DbDataSourceRelationType>("DataSourceRelationType", value); }
		}
	}
}
