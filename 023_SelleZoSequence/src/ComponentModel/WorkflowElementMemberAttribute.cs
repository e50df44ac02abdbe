using System;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Gives the name a workflow element property is persisted under in its property bag, where it
	/// differs from the property name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class WorkflowElementMemberAttribute : Attribute
	{
		public WorkflowElementMemberAttribute(string persistedName)
		{
			PersistedName = persistedName;
		}

		public string PersistedName { get; }
	}
}
