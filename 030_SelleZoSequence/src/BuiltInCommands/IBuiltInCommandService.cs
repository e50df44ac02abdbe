/*
 * Lists built-in command definitions and their categories, filters them by category, and finds one
 * by full name or by service name plus signature.
 */
using System.Collections.Generic;
using SelleZo.Sequence.Operations;

namespace SelleZo.Sequence.BuiltInCommands
{
	public interface IBuiltInCommandService
	{
		IEnumerable<BuiltInCommandDefinition> CommandsDefinitions { get; }

		IEnumerable<string> Categories { get; }

		IEnumerable<BuiltInCommandDefinition> GetCommandsDefinitionsByCategory(string category);

		BuiltInCommandDefinition GetCommandDefinitionByFullName(string fullName);

		BuiltInCommandDefinition FindBuitInCommand(string seviceName, string signature);
	}
}
