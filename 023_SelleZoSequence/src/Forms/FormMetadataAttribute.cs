using System;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// Marks a class as a form definition type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public sealed class FormMetadataAttribute : Attribute
	{
	}
}
