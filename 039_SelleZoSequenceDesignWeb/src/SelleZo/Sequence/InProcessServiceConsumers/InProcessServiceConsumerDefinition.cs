/*
 * Describes an in-process consumer by id, name, provider name and factory name, and loads all of
 * them from the system table identified by
 * InProcessServiceConsumerSystemDefinitionObject.TableDataSourceGuid through the workflow
 * definition service's data manager. Both static lookups go through GetInProcessServiceConsumers,
 * which rebuilds every definition from the rows on each call. For saving, the explicit converter
 * copies the four fields into the bindable row class at the end of the file, whose DataBinding
 * attributes name the table's columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.InProcessServiceConsumers
{
	/// <summary>
	/// A consumer that calls a web service listener of this server in process: its name, the
	/// provider that serves the listener ("WebServiceListenerProvider") and the listener's name.
	/// </summary>
	[Serializable]
	public sealed class InProcessServiceConsumerDefinition : ICloneable, ISystemDefinitionObjectConverter
	{
		/// <summary>
		/// Fixed once constructed: a new Guid from the public constructor, or the stored fldGuid
		/// for rows read back.
		/// </summary>
		private Guid id;
		private string name;
		private string providerName;
		private string factoryName;

		public InProcessServiceConsumerDefinition(string name, string providerName, string factoryName)
			: this(Guid.NewGuid(), name, providerName, factoryName)
		{
		}

		/// <summary>
		/// Stores the values unchecked, so null names or provider names pass straight through to
		/// the row.
		/// </summary>
		internal InProcessServiceConsumerDefinition(Guid id, string name, string providerName, string factoryName)
		{
			this.id = id;
			this.name = name;
			this.providerName = providerName;
			this.factoryName = factoryName;
		}

		public Guid Id
		{
			get { return id; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string ProviderName
		{
			get { return providerName; }
			set { providerName = value; }
		}

		/// <summary>
		/// The name of the listener the consumer calls.
		/// </summary>
		public string FactoryName
		{
			get { return factoryName; }
			set { factoryName = value; }
		}

		public object Clone()
		{
			// All fields are strings or a Guid, and the setters replace references rather than
			// changing objects, so edits to the shallow copy never show in the original.
			return MemberwiseClone();
		}

		ISystemDefinitionObject ISystemDefinitionObjectConverter.ToSystemDefinitionObject()
		{
			return new InProcessServiceConsumerSystemDefinitionObject
			{
				Id = id,
				Name = name,
				ProviderName = providerName,
				FactoryName = factoryName
			};
		}

		public static InProcessServiceConsumerDefinition GetInProcessServiceConsumer(IServiceProvider provider, string name)
		{
			Guard.ArgumentNotNullOrEmpty("name", name);
			// Case-insensitive match; null when no name matches, and the first in name order when
			// several do.
			return GetInProcessServiceConsumers(provider).FirstOrDefault(d => string.Compare(d.Name, name, true) == 0);
		}

		public static InProcessServiceConsumerDefinition GetInProcessServiceConsumer(IServiceProvider provider, Guid id)
		{
			// Compares Guids; null when no row has this id.
			return GetInProcessServiceConsumers(provider).FirstOrDefault(d => d.Id == id);
		}

		/// <summary>
		/// The in-process consumers, sorted by name.
		/// </summary>
		public static IEnumerable<InProcessServiceConsumerDefinition> GetInProcessServiceConsumers(IServiceProvider provider)
		{
			Guard.ArgumentNotNull("provider", provider);
			var definitionService = (IWorkflowDefinitionService)provider.GetService(typeof(IWorkflowDefinitionService));
			// A missing service or data manager raises InvalidOperationException rather than
			// giving an empty list.
			if (definitionService == null || definitionService.DataManager == null)
				throw new InvalidOperationException("The workflow definition service is required.");
			DataSet dataSet = definitionService.DataManager.GetData(InProcessServiceConsumerSystemDefinitionObject.TableDataSourceGuid);
			if (dataSet == null || dataSet.Tables.Count == 0)
				throw new InvalidOperationException("The in-process service consumers table is required.");
			// Reads the first table only, sorted by fldName, and builds the list at once so it can
			// be enumerated repeatedly without reading the rows again.
			return dataSet.Tables[0].AsEnumerable()
				.OrderBy(r => r.Field<string>("fldName"))
				.Select(r => new InProcessServiceConsumerDefinition(
					r.Field<Guid>("fldGuid"),
					r.Field<string>("fldName"),
					r.Field<string>("fldProviderName"),
					r.Field<string>("fldFactoryName")))
				.ToList();
		}
	}

	/// <summary>
	/// One row of the in-process consumers' table; the DataBinding attributes name its columns.
	/// </summary>
	internal sealed class InProcessServiceConsumerSystemDefinitionObject : ISystemDefinitionObject
	{
		/// <summary>
		/// The id of the table, the designer's own.
		/// </summary>
		internal static readonly Guid TableDataSourceGuid = new Guid("a84e1f6d-2c39-4b57-8e0f-6d1b3a9c7e24");

		[DataBinding("fldGuid")]
		public Guid Id { get; set; }

		[DataBinding("fldName")]
		public string Name { get; set; }

		[DataBinding("fldProviderName")]
		public string ProviderName { get; set; }

		/// <summary>
		/// Holds the listener's name, the value FactoryName carries on the definition.
		/// </summary>
		[DataBinding("fldFactoryName")]
		public string FactoryName { get; set; }
	}
}
