/*
 * Builds a categorized list of functions from the public static methods of a type, RuntimeFuncs by
 * default. Populate groups the methods by their CategoryAttribute and skips methods that have
 * none, then calls PopulateCategory for each category in key order. PopulateCategory adds a
 * category node and one method node per method, sorted by name. A method's inserted expression is
 * its DisplayName when one is set, otherwise a parameter template from GetMethodExpression.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SelleZo.Sequence.Expressions;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace SelleZo.Sequence.Design.Expressions
{
    public class RuntimeFuncsExpressionTreeDesigner : IExpressionTreeDesigner
    {
        public RuntimeFuncsExpressionTreeDesigner() : this(typeof(RuntimeFuncs)) { }

        public RuntimeFuncsExpressionTreeDesigner(Type funcsType)
        {
            this.funcsType = funcsType;
        }

        #region IExpressionTreeDesigner Members

        public void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
        {
            var methodGroups = new Dictionary<string, List<MethodInfo>>();

            foreach (var method in funcsType.GetMethods(BindingFlags.Static | BindingFlags.Public))
            {
                // Only the first CategoryAttribute is used, and methods without one never appear
                // in the tree.
                var categoryAttribute = method.GetCustomAttributes(false).OfType<CategoryAttribute>().FirstOrDefault();
                if (categoryAttribute != null)
                {
                    var category = categoryAttribute.Category;
                    if (!methodGroups.ContainsKey(category))
                    {
                        methodGroups[category] = new List<MethodInfo>();
                    }

                    methodGroups[category].Add(method);
                }
            }

            // Sorting by key keeps the category order independent of the order reflection returns
            // methods in.
            foreach (var pair in methodGroups.OrderBy(p => p.Key))
            {
                PopulateCategory(parent, pair.Key, pair.Value);
            }
        }

        private void PopulateCategory(IExpressionTreeNode parent, string category, List<MethodInfo> methods)
        {
            // The factory is taken from the parent's owning tree rather than passed in as a
            // parameter.
            var factory = parent.Owner.Factory;
            IExpressionTreeNode categoryNode = factory.CreateTypeNode(typeof(void));
            categoryNode.Text = category;
            categoryNode.Expression = string.Empty;
            parent.AddChildNode(categoryNode);

            foreach (var method in methods.OrderBy(m => m.Name))
            {
                // Overloads become separate nodes that share the same text.
                IExpressionTreeNode methodNode = factory.CreateMethodNode(funcsType, method, string.Empty, true);
                methodNode.Text = method.Name;
                // When a DisplayNameAttribute is present, its value replaces the whole inserted
                // expression, not only the label.
                if (method.IsDefined(typeof(DisplayNameAttribute), false))
                {
                    var displayNameAttr = method.GetCustomAttributes(typeof(DisplayNameAttribute), false).OfType<DisplayNameAttribute>().First();
                    methodNode.Expression = displayNameAttr.DisplayName;
                }
                else
                {
                    methodNode.Expression = GetMethodExpression(method);
                }

                categoryNode.AddChildNode(methodNode);
            }
        }

        /// <summary>
        /// Builds a call template with placeholders. For example, Max(int a, int b) gives
        /// "Max(&lt;a&gt;, &lt;b&gt;)", and a method with no parameters gives "Max()".
        /// </summary>
        private string GetMethodExpression(MethodInfo method)
        {
            var expression = method.Name + "(";

            var parameters = method.GetParameters();
            for (int i = 0; i < parameters.Length; i++)
            {
                expression += "<" + parameters[i].Name + ">";
                if (i < parameters.Length - 1)
                {
                    expression += ", ";
                }
            }

            expression += ")";

            return expression;
        }

        #endregion

        /// <summary>
        /// The type whose public static methods are listed; it is set once by the constructor.
        /// </summary>
        private Type funcsType;
    }
}
