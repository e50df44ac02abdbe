/*
 * Resolves a subform field reference written as a method call whose first argument is a string
 * constant naming the field. It finds the Form in scope, looks the field up by name ignoring case,
 * and records the subform's Form and DataSourceDefinition against this expression. The expression
 * itself is never rewritten.
 */
using System;
using System.ServiceModel;
using System.Linq.Expressions;
using System.Linq;

using SelleZo.Sequence;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Collections;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Expressions.Compilation
{
    /// <summary>
    /// SubformFieldExpressionNormalizerAttribute.
    /// </summary>
    internal sealed class SubformFieldExpressionNormalizerAttribute : ExpressionNormalizerAttribute
    {
        /// <summary>
        /// Normalizes the specified expression.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public override Expression Normalize(Expression expression, ExpressionParseContext context)
        {
            MethodCallExpression mce = expression as MethodCallExpression;

            if (mce != null)
            {
                // Calls with no arguments or a non-constant name, and expressions with no Form in
                // scope, pass through untouched.
                if (mce.Arguments.Count > 0 && mce.Arguments[0].NodeType == ExpressionType.Constant && mce.Arguments[0].Type == typeof(string))
                {
                    Form form = context.Scope.Find(expression, typeof(Form)) as Form;

                    if (form != null)
                    {
                        string subformFieldName = (string)((ConstantExpression)mce.Arguments[0]).Value;
                        // Only SubformField entries are searched, and the first match in field
                        // order wins. For example, "Lines" matches a subform field named lines.
                        SubformField subformField = form.Fields.OfType<SubformField>().FirstOrDefault(field => String.Compare(field.Name, subformFieldName, true) == 0);

                        if (subformField == null)
                        {
                            // A name matching no subform field throws, even if a field of another
                            // kind has that name.
                            throw ThrowUtil.FormFieldDoesNotExist(subformFieldName);
                        }

                        context.Scope.Add(expression, typeof(Form), subformField.Subform);
                        context.Scope.Add(expression, typeof(DataSourceDefinition), subformField.DataSource);
                    }
                }

            }

            return expression;
        }
    }
}
