/*
 * Shows task activities like form activities in the expression tree, except that the Messages
 * member is dropped from the metadata properties the base designer lists.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Expressions;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelleZo.Sequence.Utility;
using System.Linq.Expressions;
using System.Reflection;

namespace SelleZo.Sequence.Design.Expressions
{
	public class TaskActivityExpressionTreeDesigner : FormActivityExpressionTreeDesigner
	{
		protected override IEnumerable<MemberInfo> EnumerateMetadataProperties(ActivityView view)
		{
			return base.EnumerateMetadataProperties(view).Where(m => m.Name != "Messages");
		}
	}
}
