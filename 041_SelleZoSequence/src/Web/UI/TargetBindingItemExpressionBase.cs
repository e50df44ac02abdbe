/*
 * Abstract target side of a binding: subclasses read and assign a value through a BindingContext,
 * tied to a target binding item and its expression.
 */
namespace SelleZo.Sequence.Web.UI
{
    internal abstract class TargetBindingItemExpressionBase : BindingItemExpressionBase
    {
        internal abstract object GetValue(BindingContext context);
        internal abstract void SetValue(object value, BindingContext context);

        internal TargetBindingItemExpressionBase(TargetBindingItemBase bindingItem, BindingExpression bindingExpression)
            : base(bindingItem, bindingExpression)
        {
        }
    }
}
