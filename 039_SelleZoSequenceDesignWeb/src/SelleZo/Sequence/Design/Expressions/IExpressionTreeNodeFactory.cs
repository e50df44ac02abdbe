/*
 * Declares the factory an expression tree view uses to create its nodes, one method per kind of
 * item: workflow and activity properties, activities, types, members, methods, data and form
 * fields, data sources, entity queries and properties, constants and parameters. Several methods
 * take a parentExpression string, matching the parentExpression that
 * IExpressionTreeDesigner.Populate receives.
 */
#region NS

using System;
using System.Linq.Expressions;
using System.Reflection;
using SelleZo.Sequence.Design.Expressions;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Data.Modeling;
#endregion NS

namespace SelleZo.Sequence.Design.Expressions
{
	public interface IExpressionTreeNodeFactory
	{
		IExpressionTreeNode CreateWorkflowPropertyNode(Workflow workflow, Type propertyType);
		IExpressionTreeNode CreateActivityNode(Activity activity);
		IExpressionTreeNode CreateActivityPropertyNode(Activity activity, Type propertyType);
		IExpressionTreeNode CreateTypeNode(Type type);
		IExpressionTreeNode CreateMemberNode(Type declaringType, string memberName, Type memberType, string parentExpression);
		/// <summary>
		/// Overload of the member node method with an extra manuallyPopulated flag for the created
		/// node.
		/// </summary>
		IExpressionTreeNode CreateMemberNode(Type declaringType, string memberName, Type memberType, string parentExpression, bool manuallyPopulated);
		/// <summary>
		/// The isGlobal flag is passed along with the method's declaring type and MethodInfo.
		/// </summary>
		IExpressionTreeNode CreateMethodNode(Type declaringType, MethodInfo method, string parentExpression, bool isGlobal);
		IExpressionTreeNode CreateDataFieldNode(string fieldName);
		IExpressionTreeNode CreateFormFieldNode(Activity activity, FormField formField, string fieldName, string parentExpression);
		IExpressionTreeNode CreateDataSourceNode(Type type);
		IExpressionTreeNode CreateEntityQueryNode(EntityQuery entityQuery, string parentExpression);
		IExpressionTreeNode CreateEntityPropertyNode(EntityProperty entityProperty, string parentExpression);
		/// <summary>
		/// Constant and parameter nodes take the display text and the expression string separately.
		/// </summary>
		IExpressionTreeNode CreateConstantNode(string text, string expression);
		IExpressionTreeNode CreateParameterNode(string text, string expression);
	}
}
