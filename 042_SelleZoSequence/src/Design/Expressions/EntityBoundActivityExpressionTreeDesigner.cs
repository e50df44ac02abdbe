/*
 * Lists an entity-bound activity's properties. Populate first normalizes its Data property, then
 * lets the base designer list the view metadata, and finally adds the data model's SQL query nodes
 * under the same parent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Parsing;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Web.UI;

namespace SelleZo.Sequence.Design.Expressions
{
	/// <summary>
	/// Represents an expression tree designer used to display the properties of an activity view.
	/// </summary>
	public class EntityBoundActivityExpressionTreeDesigner : ActivityViewExpressionTreeDesigner
	{
		public override void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
		{
			NormalizeProperty("Data", expression, tree);
			base.Populate(parent, tree, expression, info, parentExpression);

			DataModelViewExpressionTreeDesigner model = new DataModelViewExpressionTreeDesigner();
			model.Populate(parent, tree, expression, info, parentExpression);
		}

		/// <summary>
		/// Data is left out of the metadata list. Populate lists the data model query nodes
		/// instead.
		/// </summary>
		protected override IEnumerable<MemberInfo> EnumerateMetadataProperties(ActivityView view) => base.EnumerateMetadataProperties(view).Where(m => m.Name != "Data");
	}
}
