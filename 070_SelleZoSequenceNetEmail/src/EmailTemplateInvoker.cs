using System;
using Expressions = SelleZo.Sequence.Expressions;


namespace SelleZo.Sequence.Net.Email
{
    // using IO; -- no type of SelleZo.Sequence.IO is used here, and no part declares that namespace

    /// <summary>
    /// Compiles an HTML template once and fills it with the given property values each time it is
    /// invoked.
    /// </summary>
    [Serializable]
    sealed class EmailTemplateInvoker
    {
        Expressions.SqExpression expression;

        public EmailTemplateInvoker(string template)
        {
            expression = Expressions.SqExpression.HtmlString(template);
        }

        /// <summary>
        /// When throwOnError is true, the expression is evaluated immediately and evaluation errors
        /// are thrown to the caller.
        /// </summary>
        internal string Invoke(EmailTemplateExpressionProperties properties, bool throwOnError)
        {
            return expression.Invoke<string>(
                immediate: throwOnError,
                parameters: Expressions.RuntimeExpression.Create(properties));
        }
    }
}
