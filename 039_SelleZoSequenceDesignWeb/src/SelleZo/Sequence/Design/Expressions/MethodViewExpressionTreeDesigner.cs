/*
 * Fills a method-view node in an expression tree with child nodes for a method's inputs, outputs,
 * return value and message XML. It looks up the method definition and the compiled-method
 * arguments from the parse context's scope, gets a compiled method from them, and turns each
 * parameter into a typed node whose expression indexes the In or Out collection by name. Each
 * parameter node is then expanded through the inherited PopulateObject, so its own members or
 * elements appear beneath it. One-way methods get only the In group and RequestXml.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;

namespace SelleZo.Sequence.Design.Expressions
{
	public class MethodViewExpressionTreeDesigner : ObjectExpressionTreeDesigner
	{
		public override void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
		{
			// Nothing is added when the scope holds no method definition for this expression.
			MethodDefinition definition = tree.ParseContext.Scope.Find(expression, typeof(MethodDefinition)) as MethodDefinition;
			if (definition != null)
			{
				object[] arguments = tree.ParseContext.Scope.Find(expression, "CompiledMethodArguments") as object[];
				// The arguments may be null when the scope holds none; GetCompiledMethod receives
				// them as found.
				CompiledMethod compiledMethod = definition.GetCompiledMethod(arguments);
				IList<ParameterInfo> inParameters = compiledMethod.InParametersInfo;
				if (inParameters.Count > 0)
				{
					IExpressionTreeNode childNode = tree.Factory.CreateTypeNode(typeof(MethodParameterCollection));
					childNode.Text = "In";
					childNode.Expression = parentExpression + ".In";
					// Parameter nodes are built only if the parent accepts the In group node.
					if (parent.AddChildNode(childNode))
					{
						foreach (ParameterInfo parameterInfo in inParameters)
						{
							Type type = null;
							// Quotes in the name are doubled, so a parameter named a"b gives the
							// expression Parent.In["a""b"].
							string expr = childNode.Expression + "[\"" + FixName(parameterInfo.Name) + "\"]";
							// A parameter marked for normalization gets its type by parsing its
							// own expression in the parse context. Otherwise a by-ref type is
							// reduced to its element type, so ref Int32 shows as Int32.
							if (Attribute.IsDefined(parameterInfo, typeof(ExpressionNormalizerAttribute)))
								type = SqExpression.Object(expr).Parse(tree.ParseContext).Body.Type;
							else
								type = parameterInfo.ParameterType.IsByRef? parameterInfo.ParameterType.GetElementType(): parameterInfo.ParameterType;

							var parameterNode = tree.Factory.CreateTypeNode(type);

							parameterNode.Text = parameterInfo.Name;
							parameterNode.Expression = expr;

							if (childNode.AddChildNode(parameterNode))
							{
								PopulateObject(type, parameterNode, tree, expression, info, parameterNode.Expression);
							}

						}
					}
				}

				if (!definition.IsOneWay)
				{
					IList<ParameterInfo> outParameters = compiledMethod.OutParametersInfo;
					// The return value travels with the out parameters, so an Out group is shown
					// only when there is some other out parameter. A list holding just the return
					// parameter gives no Out node.
					if (outParameters.Count > 1 || (outParameters.Count == 1 && outParameters[0] != compiledMethod.Method.ReturnParameter))
					{
						IExpressionTreeNode childNode = tree.Factory.CreateTypeNode(typeof(MethodParameterCollection));
						childNode.Text = "Out";
						childNode.Expression = parentExpression + ".Out";
						if (parent.AddChildNode(childNode))
						{
							foreach (ParameterInfo parameterInfo in outParameters)
							{
								// The return parameter is skipped here because it gets its own
								// ReturnValue node below.
								if (parameterInfo != compiledMethod.Method.ReturnParameter)
								{
									Type type = null;
									string expr = childNode.Expression + "[\"" + FixName(parameterInfo.Name) + "\"]";
									if (Attribute.IsDefined(parameterInfo, typeof(ExpressionNormalizerAttribute)))
										type = SqExpression.Object(expr).Parse(tree.ParseContext).Body.Type;
									else
										type = parameterInfo.ParameterType.IsByRef? parameterInfo.ParameterType.GetElementType(): parameterInfo.ParameterType;

									var parameterNode = tree.Factory.CreateTypeNode(type);

									parameterNode.Text = parameterInfo.Name;
									parameterNode.Expression = expr;
									if (childNode.AddChildNode(parameterNode))
									{
										PopulateObject(type, parameterNode, tree, expression, info, parameterNode.Expression);
									}

								}
							}
						}
					}

					// Void methods get no ReturnValue node.
					if (compiledMethod.Method.ReturnType != typeof(void))
					{
						Type type = null;
						string expr = parentExpression + ".ReturnValue";
						if (Attribute.IsDefined(compiledMethod.ReturnParameter, typeof(ExpressionNormalizerAttribute)))
							type = SqExpression.Object(expr).Parse(tree.ParseContext).Body.Type;
						else
							type = compiledMethod.Method.ReturnType;

						var returnValueNode = tree.Factory.CreateTypeNode(type);

						returnValueNode.Text = "ReturnValue";
						returnValueNode.Expression = parentExpression + ".ReturnValue";
						if (parent.AddChildNode(returnValueNode))
						{
							PopulateObject(type, returnValueNode, tree, expression, info, returnValueNode.Expression);
						}
					}
				}

				// RequestXml is shown for every method; ResponseXml only for methods that are not
				// one-way.
				var requestXmlNode = tree.Factory.CreateMemberNode(typeof (MethodView), "RequestXml", typeof (string), parentExpression);
				parent.AddChildNode(requestXmlNode);

				if (!definition.IsOneWay)
				{
					var responseXmlNode = tree.Factory.CreateMemberNode(typeof (MethodView), "ResponseXml", typeof (string), parentExpression);
					parent.AddChildNode(responseXmlNode);

				}
			}
		}

		private string FixName(string columnName)
		{
			return columnName.Replace("\"", "\"\"");
		}
	}
}
