using System;
using SelleZo.Sequence.Data.Modeling.Emit;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Checks that a query whose caching is on keeps its results for at least one second.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	internal sealed class EntityQueryCachePolicyDurationAttribute : ValidationRuleAttribute
	{
		public override void Validate(object instance, string memberName, object value, ValidationContext context)
		{
			var policy = instance as EntityQueryCachePolicyBuilder;
			if (policy != null && policy.Enabled && value is int && (int)value <= 0)
			{
				context.Errors.Add(new ValidationError(Rs.CmValRangeAttributeErrorLessThanMinimum, ValidationErrorLevel.Error, this, context.CurrentSource, value));
			}
		}
	}
}
