/*
 * Generates CodeDom for a web service from its definition's discovery documents through
 * ServiceDescriptionImporter.GenerateWebReferences. PreGenerateCode and PostGenerateCode run
 * around that call as hooks for subclasses. Generation runs inside a WebReferenceDefinitionScope
 * for the definition, so code reached during import that reads WebReferenceDefinitionScope.Current
 * sees it. The import style follows WebServiceType, Client unless overridden, and code generation
 * options come from app settings or from built-in defaults.
 */
namespace SelleZo.Sequence.Web.Services
{
	using SelleZo.Sequence.Utility;
	using System;
	using System.Web.Services.Description;
	using Dynamic;
	using System.Xml.Serialization;
	using System.Collections.Specialized;
	using System.Reflection;
	using System.CodeDom;
	using System.Collections.Generic;
	using SelleZo.Sequence.Web.Services.Utility;

	public abstract class WebServiceProxyFactoryBuilder
		: DynamicProxyFactoryBuilder
	{
		class WebServiceProxyFactoryBuilderOptions
		{
			/// <summary>
			/// Client defaults add GenerateNewAsync on top of the server defaults.
			/// </summary>
			const CodeGenerationOptions defaultClientCodeGenerationOptions = CodeGenerationOptions.GenerateProperties
																		   | CodeGenerationOptions.GenerateNewAsync
																		   | CodeGenerationOptions.GenerateOrder;
			const CodeGenerationOptions defaultServerCodeGenerationOptions = CodeGenerationOptions.GenerateProperties
																		   | CodeGenerationOptions.GenerateOrder;

			internal WebServiceProxyFactoryBuilderOptions()
			{
			}

			internal CodeGenerationOptions ClientCodeGenerationOptions
			{
				get
				{
					// A non-empty setting is parsed with Enum.Parse and replaces the defaults
					// rather than adding to them; several options go comma-separated, as in
					// "GenerateProperties, GenerateOrder", and an unknown name throws.
					String options = GetAppSettingsValue("sequence.wsproxy.compilation.clientCodeGenerationOptions");
					if (!String.IsNullOrEmpty(options))
					{
						return (CodeGenerationOptions)Enum.Parse(typeof(CodeGenerationOptions), options);
					}
					return defaultClientCodeGenerationOptions;
				}
			}

			internal CodeGenerationOptions ServerCodeGenerationOptions
			{
				get
				{
					String options = GetAppSettingsValue("sequence.wsproxy.compilation.serverCodeGenerationOptions");
					if (!String.IsNullOrEmpty(options))
					{
						return (CodeGenerationOptions)Enum.Parse(typeof(CodeGenerationOptions), options);
					}
					return defaultServerCodeGenerationOptions;
				}
			}

			String GetAppSettingsValue(String key)
			{
				return ConfigUtil.GetAppSettingsValue(key);
			}
		}

		WebServiceDefinition definition;
		IServiceProvider provider;

		protected WebServiceProxyFactoryBuilder(WebServiceDefinition definition, IServiceProvider provider)
			: base(definition.Name)
		{
			// Both arguments are required; the definition's name also becomes the builder's name
			// in the base constructor.
			WsGuard.ArgumentNotNull("definition", definition);
			WsGuard.ArgumentNotNull("provider", provider);

			this.definition = definition;
			this.provider = provider;
		}

		internal virtual WebServiceType WebServiceType
		{
			get
			{
				return WebServiceType.Client;
			}
		}

		protected WebServiceDefinition Definition
		{
			get
			{
				return this.definition;
			}
		}

		protected sealed override System.Collections.Specialized.StringCollection GenerateCode(List<CodeCompileUnit> codeCompileUnits)
		{
			// The using block disposes the scope on every exit, exceptions included.
			using (new WebReferenceDefinitionScope(this.definition))
			{
				StringCollection warningCollection;
				CodeNamespace codeNamespace;
				CodeCompileUnit codeCompileUnit;
				WebReferenceCollection webReferences;
				WebReference webReference;
				WebReferenceOptions webReferenceOptions;
				WebServiceProxyFactoryBuilderOptions options = new WebServiceProxyFactoryBuilderOptions();

				codeNamespace = new CodeNamespace(this.definition.Namespace);

				codeCompileUnit = new CodeCompileUnit();
				codeCompileUnits.Add(codeCompileUnit);
				codeCompileUnit.Namespaces.Add(codeNamespace);

				webReferences = new WebReferenceCollection();
				webReference = new WebReference(this.definition.Documents, codeNamespace, this.definition.ProtocolName, null, null);
				webReferences.Add(webReference);

				webReferenceOptions = new WebReferenceOptions();
				// WebServiceType is cast straight to ServiceDescriptionImportStyle, so the numeric
				// values of the two enums must line up.
				webReferenceOptions.Style = (ServiceDescriptionImportStyle)this.WebServiceType;
				webReferenceOptions.Verbose = true;

				if (webReferenceOptions.Style == ServiceDescriptionImportStyle.Client)
				{
					webReferenceOptions.CodeGenerationOptions = options.ClientCodeGenerationOptions;
				}
				else
				{
					webReferenceOptions.CodeGenerationOptions = options.ServerCodeGenerationOptions;
				}

				this.PreGenerateCode(webReferences, webReferenceOptions, codeCompileUnit, codeCompileUnits);

				warningCollection = ServiceDescriptionImporter.GenerateWebReferences(webReferences, CodeDomProvider, codeCompileUnit , webReferenceOptions);

				ServiceDescriptionImportWarnings warnings = webReference.Warnings;
				// The reference's warning flags add one extra message each for NoMethodsGenerated
				// and NoCodeGenerated.
				if ((warnings & ServiceDescriptionImportWarnings.NoMethodsGenerated) != 0)
				{
					warningCollection.Add(Rs.ExWebServiceProxyFactoryBuilderNoMethodsGenerated);
				}

				if ((warnings & ServiceDescriptionImportWarnings.NoCodeGenerated) != 0)
				{
					warningCollection.Add(Rs.ExWebServiceProxyFactoryBuilderNoCodeGenerated);
				}

				// PostGenerateCode runs after import, so an override sees and may rewrite the
				// generated types, as the listener builder does.
				this.PostGenerateCode(webReferences, webReferenceOptions, codeCompileUnit, codeCompileUnits);

				// The assembly holding these builder types is referenced so generated code that
				// names its types, such as the listener base class, compiles.
				this.AddAssemblyReference(typeof(WebServiceProxyFactoryBuilder).Assembly);

				return warningCollection;
			}
		}

		protected virtual void PreGenerateCode(WebReferenceCollection webReferences, WebReferenceOptions webReferenceOptions, CodeCompileUnit codeCompileUnit, IList<CodeCompileUnit> codeCompileUnits)
		{
		}

		protected virtual void PostGenerateCode(WebReferenceCollection webReferences, WebReferenceOptions webReferenceOptions, CodeCompileUnit codeCompileUnit, IList<CodeCompileUnit> codeCompileUnits)
		{
		}
	}
}
