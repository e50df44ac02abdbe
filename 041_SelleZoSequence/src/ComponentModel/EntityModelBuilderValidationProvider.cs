/*
 * Checks each import of an entity model builder against the workspace, and reports a warning for
 * each import whose namespace has no existing container. It needs the enclosing model's namespace
 * in the shared validation state; without that entry no import is checked. The workspace comes
 * from the service provider given at construction.
 */
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Emit;
using System;

namespace SelleZo.Sequence.ComponentModel
{
    internal sealed class EntityModelBuilderValidationProvider : ValidationProvider
    {
        public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
        {
            // The instance is cast directly, so only EntityModelBuilder instances are accepted.
            return new EntityModelBuilderValidator((EntityModelBuilder)instance, serviceProvider);
        }

        private class EntityModelBuilderValidator : Validator
        {
            private IServiceProvider serviceProvider;

            private EntityModelBuilder Instance
            {
                get { return (EntityModelBuilder)base.Instance; }
            }

            public EntityModelBuilderValidator(EntityModelBuilder instance, IServiceProvider serviceProvider)
                : base(instance)
            {
                this.serviceProvider = serviceProvider;
            }

            protected override void ValidateInstance(ValidationContext context)
            {
                ValidateImportNamespaces(context);
            }

            private void ValidateImportNamespaces(ValidationContext context)
            {
                // If the entry is null or not a string, the as cast gives null and no import is
                // checked.
                var modelNamespace = context.State["ModelNamespace"] as string;
                if (modelNamespace != null)
                {
                    var thisModelNamespace = new EntityNamespace(modelNamespace);
                    var workspace = (IEntityModelWorkspace)serviceProvider.GetService(typeof(IEntityModelWorkspace));
                    foreach (var import in Instance.Imports)
                    {
                        var importNamespace = new EntityNamespace(import.Namespace);
                        // Each import is resolved against the model's own namespace, so a relative
                        // import is looked up by its absolute form. That absolute form is also
                        // what both warnings carry.
                        var absoluteNamespace = thisModelNamespace.MakeAbsolute(importNamespace);
                        try
                        {
                            // A null container means nothing exists at that namespace. It is
                            // recorded only as a warning, so the loop goes on to the remaining
                            // imports.
                            if (workspace.GetContainer(absoluteNamespace) == null)
                            {
                                var message = string.Format(
                                    RsEx.ExDataModelNotExist,
                                    absoluteNamespace,
                                    thisModelNamespace);
                                context.Errors.Add(new ValidationError(
                                    message,
                                    ValidationErrorLevel.Warning,
                                    null,
                                    context.CurrentSource,
                                    absoluteNamespace));
                            }
                        }
                        catch (InvalidOperationException ex)
                        {
                            // An InvalidOperationException from the lookup becomes a warning
                            // carrying its message, so one failing import does not stop the loop;
                            // other exception types are not caught here.
                            context.Errors.Add(new ValidationError(
                                string.Format("Failed to validate imported namespace '{0}'. {1}", importNamespace, ex.Message),
                                ValidationErrorLevel.Warning,
                                null,
                                context.SourceFullPath,
                                absoluteNamespace));
                        }
                    }
                }
            }
        }
    }
}
