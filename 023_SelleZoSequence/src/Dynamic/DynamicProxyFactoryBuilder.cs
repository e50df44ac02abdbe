using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using Microsoft.CSharp;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Dynamic
{
	/// <summary>
	/// Generates the code of a proxy assembly (<see cref="GenerateCode"/>) and compiles it in
	/// memory with C#. The assembly is marked with <see cref="DynamicProxyAssemblyAttribute"/> and
	/// references the framework assemblies proxies use, this assembly, and those the generator adds.
	/// </summary>
	public abstract class DynamicProxyFactoryBuilder
	{
		private static readonly string[] defaultReferences = { "System.dll", "System.Xml.dll", "System.Data.dll", "System.Web.Services.dll" };

		private readonly string name;
		private readonly List<string> references = new List<string>();
		private CodeDomProvider codeDomProvider;

		protected DynamicProxyFactoryBuilder(string name)
		{
			this.name = name;
			AddAssemblyReference(typeof(DynamicProxyFactoryBuilder).Assembly);
		}

		public string Name
		{
			get { return name; }
		}

		protected CodeDomProvider CodeDomProvider
		{
			get
			{
				if (codeDomProvider == null)
					codeDomProvider = new CSharpCodeProvider();
				return codeDomProvider;
			}
		}

		protected void AddAssemblyReference(Assembly assembly)
		{
			Guard.ArgumentNotNull("assembly", assembly);

			string location = assembly.Location;
			if (!string.IsNullOrEmpty(location) && !references.Contains(location, StringComparer.OrdinalIgnoreCase))
				references.Add(location);
		}

		/// <summary>
		/// Generates the code into compile units added to the list, and returns its warnings.
		/// </summary>
		protected abstract StringCollection GenerateCode(List<CodeCompileUnit> codeCompileUnits);

		protected virtual DynamicProxyFactoryBuildResult CreateBuildResult(Assembly assembly)
		{
			return new DynamicProxyFactoryBuildResult(assembly);
		}

		/// <summary>
		/// Generates and compiles the proxy assembly; compile errors throw with the generator's
		/// warnings and the compiler's errors.
		/// </summary>
		public DynamicProxyFactoryBuildResult Build()
		{
			var codeCompileUnits = new List<CodeCompileUnit>();
			StringCollection warnings = GenerateCode(codeCompileUnits);

			var assemblyUnit = new CodeCompileUnit();
			assemblyUnit.AssemblyCustomAttributes.Add(new CodeAttributeDeclaration(new CodeTypeReference(typeof(DynamicProxyAssemblyAttribute))));
			codeCompileUnits.Add(assemblyUnit);

			var parameters = new CompilerParameters();
			parameters.GenerateInMemory = true;
			parameters.GenerateExecutable = false;
			parameters.TreatWarningsAsErrors = false;
			parameters.ReferencedAssemblies.AddRange(defaultReferences);
			parameters.ReferencedAssemblies.AddRange(references.ToArray());

			CompilerResults results = CodeDomProvider.CompileAssemblyFromDom(parameters, codeCompileUnits.ToArray());

			var errors = results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).ToList();
			if (errors.Count > 0)
			{
				var messages = new List<string>();
				if (warnings != null)
					messages.AddRange(warnings.Cast<string>());
				messages.AddRange(errors.Select(e => e.ToString()));
				throw ThrowUtil.DynamicProxyFactoryBuildFailed(name, string.Join(Environment.NewLine, messages));
			}

			return CreateBuildResult(results.CompiledAssembly);
		}
	}
}
