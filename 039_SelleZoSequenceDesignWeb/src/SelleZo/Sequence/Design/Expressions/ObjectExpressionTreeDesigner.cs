/*
 * Builds expression-tree children for an object type by reflection. PopulateObject is the shared
 * entry point: primitive types get no children, enumerable types get one node for their element
 * type, and other types get one member node per visible property or field from EnumerateMembers.
 * Derived designers override Populate and EnumerateMembers. Element types carrying a
 * DesignerAttribute that names an IExpressionTreeDesigner are handed to a new instance of that
 * designer. NormalizeProperty lets derived designers run a property's normalizer attributes
 * against the current expression.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel;
using SelleZo.Sequence.Activities.Composition;
using System.Reflection;

namespace SelleZo.Sequence.Design.Expressions
{
	public class ObjectExpressionTreeDesigner : IExpressionTreeDesigner
	{
		/// <summary>
		/// Takes public instance properties that can be read and take no index, plus public
		/// instance fields, leaving out any member marked ExpressionTreeHidden. The result is
		/// sorted by name, so properties and fields mix in alphabetical order.
		/// </summary>
		protected virtual IEnumerable<MemberInfo> EnumerateMembers(Type type)
		{
			List<MemberInfo> list = new List<MemberInfo>();
			IEnumerable<PropertyInfo> properties = from pi in type.GetProperties(BindingFlags.Public | BindingFlags.Instance) where pi.CanRead && (pi.GetIndexParameters().Length == 0) && !Attribute.IsDefined(pi, typeof(ExpressionTreeHiddenAttribute)) select pi;
			IEnumerable<FieldInfo> fields = from fi in type.GetFields(BindingFlags.Public | BindingFlags.Instance) where !Attribute.IsDefined(fi, typeof(ExpressionTreeHiddenAttribute)) select fi;

			foreach (PropertyInfo pi in properties)
				list.Add(pi);
			foreach (FieldInfo fi in fields)
				list.Add(fi);

			return from m in list orderby m.Name select m;
		}

		/// <summary>
		/// Does nothing here; derived designers supply the nodes.
		/// </summary>
		public virtual void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
		{
		}

		public void PopulateObject(Type type, IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
		{
			if (!TypeUtil.IsPrimitiveType(type))
			{
				if (TypeUtil.IsEnumerable(type))
				{
					// An element of a collection is addressed through its last item, so a
					// collection at Parent.Items gives the element node Parent.Items.Last().
					string expr = parentExpression + ".Last()";
					Type elementoType = TypeUtil.GetEnumerableElementType(type);
					var childNode = tree.Factory.CreateTypeNode(elementoType);

					// The node text is the item name from the member's
					// ExpressionTreeCollectionAttribute when the expression is a member access
					// carrying it; otherwise it is the element type name.
					childNode.Text = GetExpressionTreeTypeName(expression, elementoType.Name);
					childNode.Expression = expr;
					if (parent.AddChildNode(childNode))
					{
						var designer = GetDesigner(elementoType);
						if (designer != null)
						{
							designer.Populate(childNode, tree, expression, info, expr);
						}
						else if (type != elementoType)
						{
							PopulateObject(elementoType, childNode, tree, expression, info, expr);
						}
					}
				}
				else
				{
					var members = EnumerateMembers(type);
					foreach (MemberInfo mi in members)
					{
						Type memberType = TypeUtil.GetPropertyOrFieldType(mi);
						var propertyNode = tree.Factory.CreateMemberNode(mi.DeclaringType, mi.Name, memberType, parentExpression);
						parent.AddChildNode(propertyNode);
					}
				}
			}
		}

		protected void NormalizeProperty(string propertyName, Expression expression, IExpressionTreeView tree)
		{
			NormalizeProperty(expression.Type, propertyName, expression, tree);
		}

		protected void NormalizeProperty(Type type, string propertyName, Expression expression, IExpressionTreeView tree)
		{
			var pi = type.GetProperty(propertyName);
			if (pi != null)
			{
				// Each normalizer attribute on the property is applied in turn; a property that is
				// not found is ignored.
				IEnumerable<ExpressionNormalizerAttribute> attributes = pi.GetCustomAttributes<ExpressionNormalizerAttribute>();
				foreach (var attribute in attributes)
					attribute.Normalize(expression, tree.ParseContext);
			}
		}

		private IExpressionTreeDesigner GetDesigner(Type type)
		{
			Type designerType = null;
			IExpressionTreeDesigner designer = null;

			var attributes = TypeDescriptor.GetAttributes(type).OfType<DesignerAttribute>();
			// When several designer attributes name IExpressionTreeDesigner as their base, the
			// last one wins. A name Type.GetType cannot resolve leaves the designer unset, and a
			// type that does not implement the interface yields null, so no designer is used.
			foreach (DesignerAttribute designerAttribute in attributes)
			{
				Type designerBaseType = Type.GetType(designerAttribute.DesignerBaseTypeName);
				if ((designerBaseType != null) && (designerBaseType == typeof(IExpressionTreeDesigner)))
				{
					designerType = Type.GetType(designerAttribute.DesignerTypeName);
				}
			}

			if (designerType != null)
				designer = Activator.CreateInstance(designerType) as IExpressionTreeDesigner;
			return designer;
		}

		private object GetExpressionTreeCollectionAttribute(MemberExpression expression)
		{
			return expression.Member.GetCustomAttributes(typeof(ExpressionTreeCollectionAttribute), false).FirstOrDefault();
		}

		private string GetExpressionTreeTypeName(Expression expression, string defaultName)
		{
			MemberExpression me = expression as MemberExpression;
			if (me != null)
			{
				object atts = GetExpressionTreeCollectionAttribute(me);
				if (atts != null) return (atts as ExpressionTreeCollectionAttribute).ItemName;
			}
			return defaultName;
		}
	}
}
