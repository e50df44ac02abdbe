using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.BuiltInCommands.Commands
{
	/// <summary>
	/// Class for the global workflow variables command: the method data source of the sys:System
	/// model's GlobalVariables query (the Workflow Variables wizard's global tab) calls it through
	/// the built-in command proxy provider.
	/// </summary>
	[BuiltInCommandService]
	public class GlobalVariablesCommand
	{
		/// <summary>
		/// One global variable: its name, its type's full name (the type a nullable type stands
		/// for) and its size.
		/// </summary>
		public class GlobalVariable
		{
			public string Name { get; set; }
			public string Type { get; set; }
			public int? Size { get; set; }
		}

		/// <summary>
		/// Gets the global variables of the engine's global variables definition; none when the
		/// store holds no definition. Static: the data source binds no instance of the class.
		/// </summary>
		[Category("Global Variables"), DisplayName("Get Global Variables"), Description("Lists the global workflow variables.")]
		[BuiltInCommandOperation()]
		public static List<GlobalVariable> GetGlobalVariables()
		{
			var definition = WorkflowRuntime.Engine.GetService<IWorkflowDefinitionService>().GlobalVariables as GlobalWorkflowVariableDefinition;
			if (definition == null)
				return new List<GlobalVariable>();

			return definition.Items.Select(v => new GlobalVariable
			{
				Name = v.Name,
				Type = v.Type == null ? string.Empty : (Nullable.GetUnderlyingType(v.Type) ?? v.Type).FullName,
				Size = v.Size
			}).ToList();
		}
	}
}
