using System;
using System.ComponentModel;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Puts a member ahead of the others in validation: members carrying the attribute are validated
	/// first, by ascending order (a member others depend on, such as an activity's data model, goes
	/// first); the rest follow in their usual order.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public sealed class ValidationOrderAttribute : Attribute
	{
		public ValidationOrderAttribute(int order)
		{
			Order = order;
		}

		public int Order { get; }

		internal static int GetOrder(PropertyDescriptor property)
		{
			var attribute = (ValidationOrderAttribute)property.Attributes[typeof(ValidationOrderAttribute)];
			return attribute != null ? attribute.Order : int.MaxValue;
		}
	}
}
