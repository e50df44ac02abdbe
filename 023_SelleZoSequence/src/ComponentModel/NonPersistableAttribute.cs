using System;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Marks a property whose value is computed or runtime state and is not written when the
	/// element is persisted.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
	public sealed class NonPersistableAttribute : Attribute
	{
	}
}
