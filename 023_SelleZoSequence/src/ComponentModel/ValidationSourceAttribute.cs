using System;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Gives the name under which validation errors of the marked type are reported.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
	public sealed class ValidationSourceAttribute : Attribute
	{
		public string SourceName { get; set; }
	}
}
