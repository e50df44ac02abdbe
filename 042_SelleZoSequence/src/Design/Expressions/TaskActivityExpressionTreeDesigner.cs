using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SelleZo.Sequence.Design.Expressions
{
	/// <summary>
	/// Represents an expression tree designer used to display the properties of a task activity.
	/// </summary>
	public class TaskActivityExpressionTreeDesigner : EntityBoundActivityExpressionTreeDesigner
	{
		/// <summary>
		/// Messages is hidden in addition to Data, which the base class already removes.
		/// </summary>
		protected override IEnumerable<MemberInfo> EnumerateMetadataProperties(SelleZo.Sequence.ActivityView view) => base.EnumerateMetadataProperties(view).Where(m => m.Name != "Messages");
	}
}
