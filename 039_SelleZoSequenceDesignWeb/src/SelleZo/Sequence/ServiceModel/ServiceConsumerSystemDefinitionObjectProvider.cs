/*
 * Reads WCF and REST consumer definitions from a single system table and splits them by the
 * fldIsRest column, where a missing column or a null value counts as a WCF consumer. GetDataTable
 * resolves the table through the workflow definition service's data manager, ToDefinition turns
 * each row into a ServiceConsumerDefinition, and the name and id lookups filter the sorted list
 * that GetServiceConsumers builds anew on every call. ToSystemDefinitionObject goes the other way,
 * copying a definition into the private bindable row class for saving.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.ServiceModel
{
	/// <summary>
	/// Reads the WCF and REST service consumers from their system table (tblWcfConsumers, the REST
	/// ones marked by fldIsRest) and gives the bindable row the administration service saves.
	/// Modelled on the web service consumers' system definition object.
	/// </summary>
	internal static class ServiceConsumerSystemDefinitionObjectProvider
	{
		/// <summary>
		/// The id of the table, the designer's own.
		/// </summary>
		internal static readonly Guid ServiceConsumerTableDataSourceGuid = new Guid("6f0b3c52-9a41-4e8d-b7c3-2d5e8a1f4c90");

		/// <summary>
		/// isRest picks which kind is searched, so with isRest false a REST consumer is not found
		/// even when its name matches.
		/// </summary>
		internal static ServiceConsumerDefinition GetServiceConsumer(IServiceProvider provider, bool isRest, string name)
		{
			Guard.ArgumentNotNull("provider", provider);
			Guard.ArgumentNotNullOrEmpty("name", name);
			// Case-insensitive, so "Orders" and "ORDERS" find the same consumer; null when none
			// matches.
			return GetServiceConsumers(provider, isRest).FirstOrDefault(d => string.Compare(d.Name, name, true) == 0);
		}

		internal static ServiceConsumerDefinition GetServiceConsumer(IServiceProvider provider, bool isRest, Guid id)
		{
			Guard.ArgumentNotNull("provider", provider);
			return GetServiceConsumers(provider, isRest).FirstOrDefault(d => d.Id == id);
		}

		/// <summary>
		/// The consumers of one kind, sorted by name.
		/// </summary>
		internal static IEnumerable<ServiceConsumerDefinition> GetServiceConsumers(IServiceProvider provider, bool isRest)
		{
			Guard.ArgumentNotNull("provider", provider);
			DataTable table = GetDataTable(provider);
			// Each row's flag is first reduced to a bool: no fldIsRest column or a null cell gives
			// false. So with isRest false such rows are listed as WCF consumers, and with isRest
			// true they are left out.
			return table.AsEnumerable()
				.Where(r => (!r.Table.Columns.Contains("fldIsRest") || r.IsNull("fldIsRest") ? false : r.Field<bool>("fldIsRest")) == isRest)
				.OrderBy(r => r.Field<string>("fldName"))
				.Select(ToDefinition)
				.ToList();
		}

		/// <summary>
		/// CredentialType is narrowed to a byte to fit the fldCredentialType column, and
		/// ToDefinition casts that byte back to the enum.
		/// </summary>
		internal static ISystemDefinitionObject ToSystemDefinitionObject(ServiceConsumerDefinition definition)
		{
			return new ServiceConsumerSystemDefinitionObject
			{
				Id = definition.Id,
				Name = definition.Name,
				DiscoveryUrl = definition.DiscoveryUrl,
				MetadataData = definition.MetadataData,
				CredentialType = (byte)definition.CredentialType,
				CredentialName = definition.CredentialName,
				ConfigurationXml = definition.ConfigurationXml,
				ConfigurationEnabled = definition.ConfigurationEnabled,
				UseConfigurationFile = definition.UseConfigurationFile,
				IsRest = definition.IsRest,
				HashString = definition.HashString
			};
		}

		private static DataTable GetDataTable(IServiceProvider provider)
		{
			// Each missing link (the service, its data manager or the table) raises
			// InvalidOperationException with its own message, so the message names the missing
			// part.
			var definitionService = (IWorkflowDefinitionService)provider.GetService(typeof(IWorkflowDefinitionService));
			if (definitionService == null)
				throw new InvalidOperationException("The workflow definition service is required.");
			SystemDataManager dataManager = definitionService.DataManager;
			if (dataManager == null)
				throw new InvalidOperationException("The system data manager is required.");
			DataSet dataSet = dataManager.GetData(ServiceConsumerTableDataSourceGuid);
			if (dataSet == null || dataSet.Tables.Count == 0)
				throw new InvalidOperationException("The service consumers table is required.");
			// Only the first table of the returned data set is used.
			return dataSet.Tables[0];
		}

		private static ServiceConsumerDefinition ToDefinition(DataRow row)
		{
			// flag gives false when the column is absent or its cell is null and the stored bit
			// otherwise, so a table without these columns still loads.
			Func<string, bool> flag = column => row.Table.Columns.Contains(column) && !row.IsNull(column) && row.Field<bool>(column);
			// fldCredentialType is read as a byte, the same type the row object writes, and is
			// cast to CredentialType as it is.
			return new ServiceConsumerDefinition(
				row.Field<Guid>("fldGuid"),
				row.Field<string>("fldName"),
				row.Field<string>("fldDiscoveryUrl"),
				row.Field<byte[]>("fldMetadataData"),
				(CredentialType)row.Field<byte>("fldCredentialType"),
				row.Field<string>("fldCredentialName"),
				row.Field<string>("fldConfigurationXml"),
				flag("fldConfigurationEnabled"),
				flag("fldUseConfigurationFile"),
				flag("fldIsRest"));
		}

		/// <summary>
		/// One row of the consumers' table; the DataBinding attributes name its columns.
		/// </summary>
		private sealed class ServiceConsumerSystemDefinitionObject : ISystemDefinitionObject
		{
			[DataBinding("fldGuid")]
			public Guid Id { get; set; }

			[DataBinding("fldName")]
			public string Name { get; set; }

			[DataBinding("fldDiscoveryUrl")]
			public string DiscoveryUrl { get; set; }

			[DataBinding("fldMetadataData")]
			public byte[] MetadataData { get; set; }

			[DataBinding("fldCredentialType")]
			public byte CredentialType { get; set; }

			[DataBinding("fldCredentialName")]
			public string CredentialName { get; set; }

			[DataBinding("fldConfigurationXml")]
			public string ConfigurationXml { get; set; }

			[DataBinding("fldConfigurationEnabled")]
			public bool ConfigurationEnabled { get; set; }

			[DataBinding("fldUseConfigurationFile")]
			public bool UseConfigurationFile { get; set; }

			[DataBinding("fldIsRest")]
			public bool IsRest { get; set; }

			/// <summary>
			/// Written when saving; ToDefinition reads no hash column back.
			/// </summary>
			[DataBinding("fldHashString")]
			public string HashString { get; set; }
		}
	}
}
