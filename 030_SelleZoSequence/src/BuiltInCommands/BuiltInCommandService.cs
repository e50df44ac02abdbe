using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.BuiltInCommands
{
	/// <summary>
	/// The engine service that lists the built-in commands: the <see cref="BuiltInCommandOperationAttribute"/>
	/// methods of the <see cref="BuiltInCommandServiceAttribute"/> classes in this assembly and in
	/// every loaded assembly that references it. It joins the engine through its "services"
	/// configuration section:
	/// <code>&lt;add type="SelleZo.Sequence.BuiltInCommands.BuiltInCommandService, SelleZo.Sequence.BuiltInCommands" /&gt;</code>
	/// The commands are collected on first use, so assemblies loaded until then are included.
	/// </summary>
	public sealed class BuiltInCommandService : WorkflowEngineService, IBuiltInCommandService
	{
		readonly object syncRoot = new object();
		List<BuiltInCommandDefinition> definitions;

		public IEnumerable<BuiltInCommandDefinition> CommandsDefinitions
		{
			get
			{
				lock (this.syncRoot)
				{
					if (this.definitions == null)
						this.definitions = Discover(AppDomain.CurrentDomain.GetAssemblies());
					return this.definitions;
				}
			}
		}

		public IEnumerable<string> Categories
		{
			get { return CommandsDefinitions.Select(d => d.Category).Distinct().OrderBy(c => c, StringComparer.CurrentCulture).ToList(); }
		}

		public IEnumerable<BuiltInCommandDefinition> GetCommandsDefinitionsByCategory(string category)
		{
			return CommandsDefinitions.Where(d => d.Category == category).OrderBy(d => d.DisplayName, StringComparer.CurrentCulture).ToList();
		}

		public BuiltInCommandDefinition GetCommandDefinitionByFullName(string fullName)
		{
			return CommandsDefinitions.FirstOrDefault(d => d.FullName == fullName);
		}

		public BuiltInCommandDefinition FindBuitInCommand(string seviceName, string signature)
		{
			return CommandsDefinitions.FirstOrDefault(d => d.ServiceName == seviceName && d.Signature == signature);
		}

		static List<BuiltInCommandDefinition> Discover(IEnumerable<Assembly> assemblies)
		{
			Assembly self = typeof(BuiltInCommandServiceAttribute).Assembly;
			string selfName = self.GetName().Name;
			var result = new List<BuiltInCommandDefinition>();

			// Only this assembly and those referencing it can carry the marking attributes (emitted
			// assemblies, such as compiled expressions, hold no commands).
			foreach (Assembly assembly in assemblies.Where(a => a == self || (!a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == selfName))))
			{
				foreach (Type type in assembly.GetTypes().Where(t => t.IsDefined(typeof(BuiltInCommandServiceAttribute), false)))
				{
					foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
					{
						if (method.IsDefined(typeof(BuiltInCommandOperationAttribute), true))
							result.Add(CreateDefinition(type, method));
					}
				}
			}

			return result;
		}

		static BuiltInCommandDefinition CreateDefinition(Type type, MethodInfo method)
		{
			var displayName = (DisplayNameAttribute)Attribute.GetCustomAttribute(method, typeof(DisplayNameAttribute));
			var description = (DescriptionAttribute)Attribute.GetCustomAttribute(method, typeof(DescriptionAttribute));
			var category = (CategoryAttribute)Attribute.GetCustomAttribute(method, typeof(CategoryAttribute)) ?? CategoryAttribute.Default;

			return new BuiltInCommandDefinition(
				type.AssemblyQualifiedName,
				method.ToString(),
				type.FullName + "." + method.Name,
				displayName == null || string.IsNullOrEmpty(displayName.DisplayName) ? method.Name : displayName.DisplayName,
				description == null ? string.Empty : description.Description,
				category.Category);
		}
	}
}
