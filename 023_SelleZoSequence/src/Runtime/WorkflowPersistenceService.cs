using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Runtime
{
	/// <summary>
	/// Holds the data providers listed in the engine's "persistence" section. Each provider is
	/// initialized with the extra attributes of its element, plus the section's database
	/// provider name and connection string under "providerName" and "connectionString".
	/// </summary>
	internal sealed class WorkflowPersistenceService : IWorkflowPersistenceService, IDisposable
	{
		readonly List<IDataProvider> providers;

		internal WorkflowPersistenceService(WorkflowEnginePersistenceConfigurationSection section)
		{
			this.providers = new List<IDataProvider>();

			foreach (DataProviderConfigurationElement element in section.Providers)
			{
				Type type = Type.GetType(element.Type, true);
				IDataProvider provider = (IDataProvider)Activator.CreateInstance(type, true);

				NameValueCollection config = new NameValueCollection(element.Parameters);
				if (config["providerName"] == null)
					config["providerName"] = section.Database.Provider;
				if (config["connectionString"] == null)
					config["connectionString"] = section.Database.ConnectionString;

				provider.Initialize(config);
				this.providers.Add(provider);
			}
		}

		public T GetProvider<T>() where T : IDataProvider
		{
			return (T)GetProvider(typeof(T));
		}

		public object GetProvider(Type providerType)
		{
			foreach (IDataProvider provider in this.providers)
			{
				if (providerType.IsInstanceOfType(provider))
					return provider;
			}

			return null;
		}

		public void Dispose()
		{
			foreach (IDataProvider provider in this.providers)
			{
				IDisposable disposable = provider as IDisposable;
				if (disposable != null)
					disposable.Dispose();
			}

			this.providers.Clear();
		}
	}
}
