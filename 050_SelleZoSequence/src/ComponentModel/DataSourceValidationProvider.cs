/*
 * Reports an error when an EntityDataSource's QueryName does not exist in the form's entity model,
 * which is taken from the "FormDataModel" state entry. A plain name must match a query in the
 * model's default container. A name starting with "ref:" is matched by its last path segment
 * against the containers of imported models. Those imports are declared by EntityImportAttribute
 * on the model's context type. Without a data model in state, nothing is checked.
 */
using System;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Data;
using System.Linq;
using SelleZo.Sequence.Data.Modeling;
using EntityDataSource = SelleZo.Sequence.Web.UI.EntityDataSource;

namespace SelleZo.Sequence.ComponentModel
{
    internal sealed class DataSourceValidationProvider : ValidationProvider
    {
        public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
        {
            return new DataSourceValidator((EntityDataSource)instance);
        }

        class DataSourceValidator : Validator
        {
            new EntityDataSource Instance
            {
                get { return (EntityDataSource)base.Instance; }
            }

            public DataSourceValidator(EntityDataSource instance)
                : base(instance)
            {
            }

            protected override void ValidateInstance(ValidationContext context)
            {
                EntityDataModel dataModel = context.State["FormDataModel"] as EntityDataModel;

                if (dataModel != null)
                {
                    // The model is obtained from the factory using the IEntityModelWorkspace
                    // service of the context's provider.
                    EntityModel model = dataModel.EntityModelFactory.GetModel((IEntityModelWorkspace)context.Provider.GetService(typeof(IEntityModelWorkspace)));
                    // A null QueryName throws here, so the property must be set before validation.
                    if (Instance.QueryName.StartsWith("ref:"))
                    {
                        ValidateImportQuery(context, model);
                    }
                    else if (!model.DefaultContainer.Queries.Any(q => q.Name.LocalName == Instance.QueryName))
                    {
                        AddMissingQueryError(context, Instance.QueryName);
                    }
                }
            }

            protected override bool CanValidateMember(string name, System.Collections.Generic.IEnumerable<Attribute> attributes, object value, ValidationContext context)
            {
                return false;
            }

            private void ValidateImportQuery(ValidationContext context, EntityModel entityModel)
            {
                bool found = false;
                // The local name is the text after the last '/'. For example, "ref:Sales/Orders"
                // gives "Orders". With no '/', LastIndexOf returns -1, so Substring(0) keeps the
                // whole name, such as "ref:Orders".
                string queryLocalName = Instance.QueryName.Substring(Instance.QueryName.LastIndexOf('/') + 1);

                // Each import with a non-empty alias maps to the namespace "ref:" + alias. The
                // query's path is not compared to the alias, so a matching local name in any
                // imported container satisfies the check, and the first match ends the loop.
                foreach (SelleZo.Sequence.DataAnnotations.EntityImportAttribute an in entityModel.ContextType.GetCustomAttributes(typeof(SelleZo.Sequence.DataAnnotations.EntityImportAttribute), true))
                {
                    if (!string.IsNullOrEmpty(an.Alias))
                    {
                        string nameSpace = "ref:" + an.Alias;

                        EntityContainer container = entityModel.GetContainer((EntityNamespace)nameSpace);

                        if (container != null)
                        {
                            if (container.Queries.Any(q => q.Name.LocalName == queryLocalName))
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                }

                if (!found)
                {
                    AddMissingQueryError(context, Instance.QueryName);
                }
            }

            /// <summary>
            /// Both callers pass the full QueryName, so the message shows the name exactly as
            /// written on the control.
            /// </summary>
            void AddMissingQueryError(ValidationContext context, string queryLocalName)
            {
                ValidationError error = new ValidationError(string.Format(RsEx.CmValDataSourceControlMissingQuery, queryLocalName, Instance.ID), ValidationErrorLevel.Error, null, context.SourceFullPath, Instance);

                context.Errors.Add(error);
            }
        }
    }
}
