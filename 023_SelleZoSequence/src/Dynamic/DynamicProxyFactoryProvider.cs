using System;
using System.Collections.Generic;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Dynamic
{
	/// <summary>
	/// Base of the providers a <see cref="IDynamicProxyRuntime"/> registers by name. A factory is
	/// asked for by name: the provider looks up its state (e.g. the stored definition), and keeps
	/// one factory per factory hash and one build (compiled proxy assembly) per builder hash, so a
	/// changed definition gets a new factory while unchanged ones are reused.
	/// </summary>
	public abstract class DynamicProxyFactoryProvider : IDynamicProxyFactoryProvider
	{
		private readonly object syncRoot = new object();
		private readonly Dictionary<string, DynamicProxyFactory> factories = new Dictionary<string, DynamicProxyFactory>(StringComparer.Ordinal);
		private readonly Dictionary<string, DynamicProxyFactoryBuildResult> buildResults = new Dictionary<string, DynamicProxyFactoryBuildResult>(StringComparer.Ordinal);
		private string name;
		private IDynamicProxyRuntime runtime;

		protected DynamicProxyFactoryProvider()
		{
		}

		/// <summary>
		/// The name the provider is registered under.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		public IDynamicProxyRuntime Runtime
		{
			get { return runtime; }
		}

		internal void Initialize(string name, IDynamicProxyRuntime runtime)
		{
			this.name = name;
			this.runtime = runtime;
		}

		public IDynamicProxyFactory CreateFactory(string factoryName)
		{
			object state = GetFactoryState(factoryName);
			// A provider with one default factory is asked for it without a name.
			string factoryHash = GetFactoryHash(factoryName, state) ?? string.Empty;

			lock (syncRoot)
			{
				DynamicProxyFactory factory;
				if (factories.TryGetValue(factoryHash, out factory))
					return factory;

				string builderHash = GetFactoryBuilderHash(factoryName, factoryHash, state) ?? string.Empty;
				DynamicProxyFactoryBuildResult result;
				if (!buildResults.TryGetValue(builderHash, out result))
				{
					DynamicProxyFactoryBuilder builder = CreateFactoryBuilder(factoryName, state);
					if (builder != null)
					{
						result = builder.Build();
						buildResults.Add(builderHash, result);
					}
				}

				factory = CreateFactory(factoryName, result, state);
				factory.SetProvider(this);
				factories.Add(factoryHash, factory);
				return factory;
			}
		}

		/// <summary>
		/// What the factory is made from (e.g. its definition); by default nothing.
		/// </summary>
		protected virtual object GetFactoryState(string factoryName)
		{
			return null;
		}

		/// <summary>
		/// Identifies a factory; by default its name.
		/// </summary>
		protected virtual string GetFactoryHash(string factoryName, object state)
		{
			return factoryName;
		}

		/// <summary>
		/// Identifies a build, which factories of the same builder hash share; by default the
		/// factory hash.
		/// </summary>
		protected virtual string GetFactoryBuilderHash(string factoryName, string factoryHash, object state)
		{
			return factoryHash;
		}

		/// <summary>
		/// The builder of the factory's proxy assembly; null (the default) builds nothing and the
		/// factory gets a null build result.
		/// </summary>
		protected virtual DynamicProxyFactoryBuilder CreateFactoryBuilder(string factoryName, object state)
		{
			return null;
		}

		protected abstract DynamicProxyFactory CreateFactory(string factoryName, DynamicProxyFactoryBuildResult result, object state);

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				lock (syncRoot)
				{
					foreach (var factory in factories.Values)
						factory.Dispose();

					factories.Clear();
					buildResults.Clear();
				}
			}
		}
	}
}
