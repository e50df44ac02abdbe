using System;

namespace SelleZo.Sequence.BuiltInCommands
{
	/// <summary>
	/// One built-in command: the method a <see cref="Activities.BuiltInCommandActivity"/> calls
	/// (service type name and method signature, as the activity's method definition stores them)
	/// and the texts the designer shows. Serializable, the designer keeps it in view state.
	/// </summary>
	[Serializable]
	public sealed class BuiltInCommandDefinition
	{
		internal BuiltInCommandDefinition(string serviceName, string signature, string fullName, string displayName, string description, string category)
		{
			ServiceName = serviceName;
			Signature = signature;
			FullName = fullName;
			DisplayName = displayName;
			Description = description;
			Category = category;
		}

		/// <summary>
		/// Gets the assembly-qualified name of the class declaring the command.
		/// </summary>
		public string ServiceName { get; private set; }

		/// <summary>
		/// Gets the method's signature text (<see cref="System.Reflection.MethodInfo.ToString"/>).
		/// </summary>
		public string Signature { get; private set; }

		/// <summary>
		/// Gets the name that identifies the command: declaring class full name and method name.
		/// </summary>
		public string FullName { get; private set; }

		public string DisplayName { get; private set; }

		public string Description { get; private set; }

		public string Category { get; private set; }
	}
}
