/*
 * Abstract source side of a binding: subclasses read a value through a BindingContext and write
 * one into a given dictionary.
 */
using System.Collections;

namespace SelleZo.Sequence.Web.UI
{
    internal abstract class SourceBindingItemExpressionBase : BindingItemExpressionBase
    {
        internal abstract object GetValue(BindingContext context);
        /// <summary>
        /// Unlike the target side's SetValue, this one also receives the dictionary to write into.
        /// </summary>
        internal abstract void SetValue(IDictionary values, object value, BindingContext context);

        internal SourceBindingItemExpressionBase(SourceBindingItemBase bindingItem, BindingExpression bindingExpression)
            : base(bindingItem, bindingExpression)
        {
        }
    }
}
