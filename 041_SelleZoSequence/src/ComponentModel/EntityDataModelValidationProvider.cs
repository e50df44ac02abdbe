/*
 * Validates an entity data model by walking its members, with any model factory replaced by the
 * builder it creates. Around that walk, the model's namespace and data sources sit in the shared
 * validation state under two fixed keys, so nested validators can read them, and are removed once
 * it ends.
 */
using System;
using System.Linq.Expressions;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence;
using System.Collections.Generic;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.ComponentModel.Linq;

namespace SelleZo.Sequence.ComponentModel
{
    internal sealed class EntityDataModelValidationProvider : ValidationProvider
    {
        /// <summary>
        /// The builder validator reads the namespace entry by the same literal text, so the two
        /// strings must stay equal.
        /// </summary>
        internal const string ModelNamespaceKeyName = "ModelNamespace";
        internal const string ModelDataSourcesKeyName = "ModelDataSources";

        /// <summary>
        /// The instance is cast directly, so anything other than an EntityDataModel fails with an
        /// invalid cast.
        /// </summary>
        public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
        {
            return new EntityDataModelValidator((EntityDataModel)instance, serviceProvider);
        }

        private class EntityDataModelValidator : WorkflowElementValidator
        {
            private IServiceProvider serviceProvider;

            public EntityDataModelValidator(EntityDataModel instance, IServiceProvider serviceProvider)
                : base(instance)
            {
                this.serviceProvider = serviceProvider;
            }

            private EntityDataModel Instance
            {
                get { return (EntityDataModel)base.Instance; }
            }

            protected override void ValidateRecursive(object value, ValidationContext context)
            {
                // A factory is not validated itself; the builder it creates is passed on instead,
                // so the builder's validators run in its place.
                var factory = value as EntityModelFactory;
                if (factory != null)
                {
                    var builder = factory.CreateBuilder();
                    base.ValidateRecursive(builder, context);
                }
                else
                {
                    base.ValidateRecursive(value, context);
                }
            }

            protected override bool CanValidateMember(string name, IEnumerable<Attribute> attributes, object value, ValidationContext context)
            {
                // This member is always walked, whatever its attributes say, so the factory
                // reaches ValidateRecursive.
                if (name == "EntityModelFactory")
                {
                    return true;
                }
                return base.CanValidateMember(name, attributes, value, context);
            }

            protected override void PreProcessValidation(ValidationContext context)
            {
                base.PreProcessValidation(context);
                // The keys are added after the base step here and removed before it in
                // PostProcessValidation, so they exist for the whole nested walk and do not stay
                // in the state afterwards.
                context.State.Add(ModelNamespaceKeyName, Instance.EntityModelNamespace);
                context.State.Add(ModelDataSourcesKeyName, Instance.DataSources);
            }

            protected override void PostProcessValidation(ValidationContext context)
            {
                context.State.Remove(ModelNamespaceKeyName);
                context.State.Remove(ModelDataSourcesKeyName);
                base.PostProcessValidation(context);
            }
        }
    }
}
