/*
 * A read-only dictionary wraps template values: reads pass through to the wrapped dictionary, and
 * every member that would add, remove, clear or assign throws. The indexer getter carries a
 * normalizer attribute that retypes calls made with a constant string key, using PropertiesTable
 * to turn the object result into the type listed for that key. Because the table ignores case,
 * "Subject" and "subject" both map to string. An unknown constant key fails when the expression is
 * normalized, not when it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Abstractions = System.Collections.Generic;
using SelleZo.Sequence.Expressions;
using System.Collections;
using ComponentModel = System.ComponentModel;
using SelleZo.Sequence.Net.Email.Utility;
using SelleZo.Sequence.Expressions.Compilation;

namespace SelleZo.Sequence.Net.Email
{
    [System.ComponentModel.Designer("SelleZo.Sequence.Net.Email.Design.Expressions.EmailTemplateExpressionPropertiesTreeDesigner, SelleZo.Sequence.Net.Email.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "SelleZo.Sequence.Design.Expressions.IExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    sealed class EmailTemplateExpressionProperties : IDictionary<string, object>
    {
        /// <summary>
        /// List of availables property is Email body.
        /// </summary>
        internal static readonly Dictionary<string, Type> PropertiesTable = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "subject", typeof(string) },
            { "body", typeof(string) },
            { "from", typeof(string) },
            { "to", typeof(IList<string>) },
            { "cc", typeof(IList<string>) },
            { "bcc", typeof(IList<string>) }
        };

        private readonly IDictionary<string, object> innerDictionary;

        internal EmailTemplateExpressionProperties()
        { }

        /// <summary>
        /// Only the reference is stored, so later changes to the passed dictionary show through
        /// this view.
        /// </summary>
        internal EmailTemplateExpressionProperties(IDictionary<string, object> values)
        {
            this.innerDictionary = values;
        }

        public void Add(string key, object value)
        {
            throw ThrowUtil.NotSupportedException();
        }

        public bool ContainsKey(string key)
        {
            return this.innerDictionary.ContainsKey(key);
        }

        public ICollection<string> Keys
        {
            get { return this.innerDictionary.Keys; }
        }

        public bool Remove(string key)
        {
            throw ThrowUtil.NotSupportedException();
        }

        public bool TryGetValue(string key, out object value)
        {
            return this.innerDictionary.TryGetValue(key, out value);
        }

        public ICollection<object> Values
        {
            get { return this.innerDictionary.Values; }
        }

        public object this[string key]
        {
            // The normalizer attached here only affects expressions that call this getter.
            [EmailTemplateExpressionNormalization]
            get
            {
                // The bool result of TryGetValue is ignored, so a missing key returns whatever the
                // wrapped dictionary leaves in the out value instead of throwing.
                object returnValue;
                this.innerDictionary.TryGetValue(key, out returnValue);
                return returnValue;
            }
            set
            {
                throw ThrowUtil.NotSupportedException();
            }
        }

        public void Add(KeyValuePair<string, object> item)
        {
            throw ThrowUtil.NotSupportedException();
        }

        public void Clear()
        {
            throw ThrowUtil.NotSupportedException();
        }

        public bool Contains(KeyValuePair<string, object> item)
        {
            return this.innerDictionary.Contains(item);
        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            this.innerDictionary.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return this.innerDictionary.Count; }
        }

        /// <summary>
        /// Reports read-only to match the mutating members, which all throw.
        /// </summary>
        public bool IsReadOnly => true;

        public bool Remove(KeyValuePair<string, object> item)
        {
            throw ThrowUtil.NotSupportedException();
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return this.innerDictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.innerDictionary.GetEnumerator();
        }

        class EmailTemplateExpressionNormalizationAttribute : ExpressionNormalizerAttribute
        {
            public override Expression Normalize(Expression expression, ExpressionParseContext context)
            {
                var methodCallExpression = expression as MethodCallExpression;

                // The indexer is seen here as a call whose first argument is the key.
                if (methodCallExpression != null && methodCallExpression.Arguments.Count > 0)
                {
                    var argument = methodCallExpression.Arguments[0];

                    // A key computed at run time is not checked and keeps the object type.
                    if(argument.NodeType == ExpressionType.Constant && argument.Type == typeof(string))
                    {
                        var key = (string)((ConstantExpression)argument).Value;
                        Type targetType;
                        // For example, a constant "bcc" is found in the table, while a constant
                        // "replyto" is not and throws here.
                        if(!PropertiesTable.TryGetValue(key, out targetType))
                        {
                            throw ThrowUtil.TemplateParameterDoesNotExist(key);
                        }
                        // With a constant "cc", the object result is wrapped in a conversion to
                        // IList<string>, so later expression code can treat it as a list.
                        return Expression.Convert(expression, targetType);
                    }
                }

                // Any other expression shape is returned unchanged.
                return expression;
            }
        }
    }


}
