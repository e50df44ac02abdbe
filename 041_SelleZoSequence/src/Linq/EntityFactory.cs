/*
 * Creates an entity instance by its model name and then fills its members with initial values.
 * System members are taken from the ISystemValueProvider when it supports them. Other members that
 * have a default-value expression are set by evaluating that expression. Member initialization
 * runs only when both services can be resolved from the provider's common services; otherwise the
 * instance is returned just as its constructor left it.
 */
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Utility;
using System;

namespace SelleZo.Sequence.Linq
{
    public sealed class EntityFactory
    {
        private IEntityProvider provider;

        internal EntityFactory(IEntityProvider provider)
        {
            this.provider = provider;
        }

        public object Create(string entityName)
        {
            var entity = provider.Model.GetEntity((EntityName)entityName);
            // Needs a parameterless constructor on the entity's CLR type.
            var instance = Activator.CreateInstance(entity.ClrType);

            var systemProvider = provider.CommonServices.GetService<ISystemValueProvider>();
            var expressionEvaluator = provider.CommonServices.GetService<IExpressionEvaluator>();

            if (expressionEvaluator != null && systemProvider != null)
            {
                foreach (var member in entity.Members)
                {
                    // A system member that the provider does not support falls through to the
                    // default-expression branch below.
                    if (member.IsSystem && systemProvider != null && systemProvider.IsSupported(member))
                    {
                        member.ClrMember.SetValue(instance, systemProvider.GetValue(member));
                    }
                    else if (!String.IsNullOrEmpty(member.DefaultValueExpression) && expressionEvaluator != null)
                    {
                        member.ClrMember.SetValue(instance, expressionEvaluator.Evaluate(member.DefaultValueExpression));
                    }
                }
            }

            return instance;
        }

        public T Create<T>(string entityName)
        {
            // The cast throws InvalidCastException if the entity's CLR type is not assignable to
            // T.
            return (T)Create(entityName);
        }
    }
}
