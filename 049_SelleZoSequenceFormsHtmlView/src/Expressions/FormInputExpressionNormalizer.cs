/*
 * Rewrites string-keyed reads of the form input dictionary into typed reads. When the parse
 * context has a form, the key is matched to one of the form's database fields, and the indexer
 * call is wrapped in a conversion to that field's CLR type. Anything else is returned as is.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Forms.HtmlView.Utility;

namespace SelleZo.Sequence.Forms.HtmlView.Expressions
{
	sealed class FormInputExpressionNormalizer : ExpressionNormalizerAttribute
	{
		public override Expression Normalize(Expression expression, ExpressionParseContext context)
		{
			var form = context.Form;
			if (form != null)
			{
				var methodCall = expression as MethodCallExpression;
                // Only an indexer call with one constant string key qualifies, because a computed
                // key cannot be matched to a field while parsing.
                if (methodCall != null
                    && methodCall.Method.Name == "get_Item"
                    && methodCall.Method.DeclaringType == typeof(HtmlFormInputDictionary)
                    && methodCall.Arguments.Count == 1
                    && methodCall.Arguments[0].NodeType == ExpressionType.Constant
                    && methodCall.Arguments[0].Type == typeof(string))
                {
                    string fieldName = (string)((ConstantExpression)methodCall.Arguments[0]).Value;

                    // Matching ignores case and takes the first hit across all providers, so the
                    // key "amount" matches a field named "Amount".
                    var dataField = form.Fields.OfType<IDbDataFieldProvider>()
                        .SelectMany(f => f.GetFields())
                        .FirstOrDefault(fi => String.Compare(fi.DbFieldName, fieldName, true) == 0);

                    if (dataField == null)
                    {
                        ThrowUtil.FormFieldDoesNotExist(fieldName);
                    }

                    if (dataField != null)
                    {
                        var dbType = dataField.DbFieldType;

                        return Expression.Convert(expression, DbTypeConvertor.ToType(dbType));
                    }
                }
			}

			return expression;
		}
	}
}
