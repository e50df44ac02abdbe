/*
 * Gives one target item its value from a dictionary keyed by target item. The dictionary is kept
 * in the binding manager's state under this expression, so every target bound on the same manager
 * reuses it.
 */
using System.Collections.Specialized;

namespace SelleZo.Sequence.Web.UI
{
    internal class MultiTargetBindingExpression : BindingExpression
    {
        public MultiTargetBindingExpression(BindingBase binding, BindingExpressionManager manager)
            : base(binding, manager)
        {
        }

        protected override void HandleControlDataBinding(TargetBindingItemExpression targetBindingItemExpression, BindingContext context)
        {
            HybridDictionary values = null;
            var bindingManager = BindingManager;

            if (bindingManager != null)
            {
                values = bindingManager.State[this] as HybridDictionary;
                // The first call on a manager finds no entry and stores a new dictionary for later
                // calls.
                if (values == null)
                {
                    values = new HybridDictionary();
                    bindingManager.State[this] = values;
                }
            }
            else
            {
                // With no manager, the dictionary lasts only for this call.
                values = new HybridDictionary();
            }

            // The cache must be on the context before SetValues runs. The lookup below then finds
            // entries by target key, and HybridDictionary returns null for a missing key.
            context.TargetBindingItemExpressionCache = values;
            SetValues(context);
            targetBindingItemExpression.SetValue(values[targetBindingItemExpression], context);
        }
    }
}
