/*
 * Turns a consumer definition's stored metadata into a compiled WCF client, or into a client
 * configuration section. Both paths start with Import, which runs the WsdlImporter once and keeps
 * its contracts, endpoints and warnings in fields, so later calls reuse the same import.
 * GenerateCode adds a client class and a channel interface for each contract to one compile unit,
 * and returns the import and generation errors as warnings. CreateBuildResult pairs the compiled
 * assembly with this definition, and the result's CreateFactory builds the proxy factory over that
 * assembly.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Text;
using System.Xml;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.ServiceModel
{
	/// <summary>
	/// Generates a WCF client (a ClientBase class per contract) from a consumer's metadata and
	/// compiles it, or writes the client configuration for its endpoints. Modelled on the web
	/// service consumers' proxy factory builder.
	/// </summary>
	public sealed class ServiceConsumerProxyFactoryBuilder : DynamicProxyFactoryBuilder
	{
		private readonly ServiceConsumerDefinition definition;
		private readonly IServiceProvider host;
		/// <summary>
		/// These three fields stay null until Import has run. A non-null contracts field is the
		/// sign that the import is already done.
		/// </summary>
		private ServiceEndpointCollection endpoints;
		private Collection<ContractDescription> contracts;
		private StringCollection importWarnings;

		public ServiceConsumerProxyFactoryBuilder(ServiceConsumerDefinition definition, IServiceProvider host)
			: base(definition != null ? definition.Name : null)
		{
			Guard.ArgumentNotNull("definition", definition);
			this.definition = definition;
			this.host = host;
			// The generated client code uses service-contract and data-contract attributes, so the
			// compiler must reference the assemblies that define them.
			AddAssemblyReference(typeof(ServiceContractAttribute).Assembly);
			AddAssemblyReference(typeof(System.Runtime.Serialization.DataContractAttribute).Assembly);
		}

		public ServiceConsumerDefinition Definition
		{
			get { return definition; }
		}

		/// <summary>
		/// The client section of a configuration for the consumer's endpoints: one endpoint per
		/// port of the metadata, named after the port, with the standard binding of its kind.
		/// </summary>
		public string GenerateConfigurationXml()
		{
			Import();
			var builder = new StringBuilder();
			using (var writer = XmlWriter.Create(builder, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
			{
				writer.WriteStartElement("configuration");
				writer.WriteStartElement("system.serviceModel");
				writer.WriteStartElement("client");
				foreach (ServiceEndpoint endpoint in endpoints)
				{
					writer.WriteStartElement("endpoint");
					writer.WriteAttributeString("name", endpoint.Name);
					// An endpoint with no address gets no address attribute at all, rather than an
					// empty one.
					if (endpoint.Address != null)
						writer.WriteAttributeString("address", endpoint.Address.Uri.ToString());
					writer.WriteAttributeString("binding", GetBindingSectionName(endpoint.Binding));
					// The contract is written by its short name.
					// ServiceConsumerProxyReflector.GetEndPoints accepts either the short name or
					// the full name when it matches endpoints.
					writer.WriteAttributeString("contract", endpoint.Contract.Name);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
			return builder.ToString();
		}

		protected override StringCollection GenerateCode(List<CodeCompileUnit> codeCompileUnits)
		{
			Import();
			var generator = new ServiceContractGenerator(new CodeCompileUnit());
			generator.Options = ServiceContractGenerationOptions.ClientClass | ServiceContractGenerationOptions.ChannelInterface;
			foreach (ContractDescription contract in contracts)
			{
				generator.GenerateServiceContractType(contract);
			}
			var warnings = new StringCollection();
			// The cached import warnings are copied into a new collection, so every call returns
			// its own list and the shared cache is never changed.
			warnings.AddRange(importWarnings.Cast<string>().ToArray());
			foreach (MetadataConversionError error in generator.Errors)
			{
				warnings.Add(error.Message);
			}
			codeCompileUnits.Add(generator.TargetCompileUnit);
			return warnings;
		}

		protected override DynamicProxyFactoryBuildResult CreateBuildResult(Assembly assembly)
		{
			return new ServiceConsumerProxyFactoryBuildResult(assembly, definition);
		}

		private void Import()
		{
			// An import is made only once per builder. Both GenerateConfigurationXml and
			// GenerateCode call Import first and then read the fields it fills.
			if (contracts != null)
				return;
			var importer = new WsdlImporter(definition.GetMetadata());
			contracts = importer.ImportAllContracts();
			endpoints = importer.ImportAllEndpoints();
			importWarnings = new StringCollection();
			foreach (MetadataConversionError error in importer.Errors)
			{
				importWarnings.Add(error.Message);
			}
		}

		/// <summary>
		/// A binding's section in system.serviceModel/bindings: BasicHttpBinding gives
		/// basicHttpBinding, WSHttpBinding wsHttpBinding.
		/// </summary>
		private static string GetBindingSectionName(System.ServiceModel.Channels.Binding binding)
		{
			string name = binding.GetType().Name;
			// upper walks forward while both the current character and the next one are capitals.
			// Every character up to and including upper is then lowercased. For example,
			// BasicHttpBinding has 'a' in second place, so the loop stops at once with upper 0.
			// Only 'B' is lowercased, giving basicHttpBinding.
			int upper = 0;
			while (upper + 1 < name.Length && char.IsUpper(name[upper]) && char.IsUpper(name[upper + 1]))
				upper++;
			return name.Substring(0, upper + 1).ToLowerInvariant() + name.Substring(upper + 1);
		}
	}

	/// <summary>
	/// The compiled client of a consumer and the factory over it.
	/// </summary>
	public sealed class ServiceConsumerProxyFactoryBuildResult : DynamicProxyFactoryBuildResult
	{
		private readonly ServiceConsumerDefinition definition;

		internal ServiceConsumerProxyFactoryBuildResult(Assembly assembly, ServiceConsumerDefinition definition)
			: base(assembly)
		{
			this.definition = definition;
		}

		public ServiceConsumerProxyFactory CreateFactory()
		{
			return new ServiceConsumerProxyFactory(new DynamicProxyTypeResolver(Assembly), definition);
		}
	}
}
