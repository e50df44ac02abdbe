/*
 * Validates entity query builders and query references by adding errors to the ValidationContext
 * instead of throwing. EntityQueryNameValidatorAttribute adds checks to the required check:
 * forbidden characters, leading or trailing whitespace, and case-insensitive uniqueness among the
 * container's queries and query references. The reference validator resolves a "container/query"
 * path against the model namespace held in the validation state. It records fatal errors when the
 * path has no slash, the container is missing or the query name is not found.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using System;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace SelleZo.Sequence.ComponentModel
{
    ///<summary>
    /// Validates the entity query name for any invalid character.
    ///</summary>
    internal sealed class EntityQueryNameValidatorAttribute : RequiredAttribute
    {
        ///<summary>
        /// Runs the validation.
        ///</summary>
        ///<param name="instance">The instance.</param>
        ///<param name="memberName">The member name.</param>
        ///<param name="value">The value.</param>
        ///<param name="context">The context.</param>
        public override void Validate(object instance, string memberName, object value, ValidationContext context)
        {
            // The base required check runs first and reports a null name, which then skips the
            // checks below.
            base.Validate(instance, memberName, value, context);

            // A non-string value is skipped the same way as null.
            var name = value as string;
            if (name == null)
                return;
            EntityContainerBuilder container = null;

            // The instance must be an EntityQueryBuilder or an EntityQueryReferenceBuilder; any
            // other type throws InvalidCastException at the cast below.
            var queryBuilder = instance as EntityQueryBuilder;
            if (queryBuilder != null)
                container = queryBuilder.Container;
            else
                container = ((EntityQueryReferenceBuilder)instance).Container;

            // Rejects names containing any of / ' { } & . # - ( ), so "Order-Lines" or
            // "Sales.Orders" fail.
            var r = new Regex(@"[\/\'\{\}\&\.\#\-\(\)]", RegexOptions.IgnoreCase);

            if (r.Match(name).Success)
            {
                var error = new ValidationError(RsEx.CmValEntityQueryNameCannotContainFollowingCharactersError, ValidationErrorLevel.Error, this, context.CurrentSource, value);

                context.Errors.Add(error);
            }

            // Matches whitespace at either end, so " Orders" fails; one name can receive both this
            // error and the character error.
            r = new Regex(@"^\s+|\s+$", RegexOptions.IgnoreCase);

            if (r.Match(name).Success)
            {
                var error = new ValidationError(RsEx.CmValEntityQueryNameCannotContainLeadingOrEndingSpacesError, ValidationErrorLevel.Error, this, context.CurrentSource, value);

                context.Errors.Add(error);
            }

            if (container != null)
            {
                // The instance itself is excluded by reference. The comparison ignores case, so
                // "Orders" and "orders" clash, and only the first duplicate found is reported.
                if (container.Queries.Any(q => !ReferenceEquals(q, instance) && string.Compare(name, q.Name, true) == 0))
                {
                    string errorMessage = string.Format(RsEx.CmValEntityQueryNameDuplicateNameError, name);
                    var error = new ValidationError(errorMessage, ValidationErrorLevel.Error, this, context.CurrentSource, value);
                    context.Errors.Add(error);
                    return;
                }

                // Queries and query references share one set of names, so a query may not reuse a
                // reference's name.
                if (container.QueryReferences.Any(q => !ReferenceEquals(q, instance) && string.Compare(name, q.Name, true) == 0))
                {
                    string errorMessage = string.Format(RsEx.CmValEntityQueryNameDuplicateNameError, name);
                    var error = new ValidationError(errorMessage, ValidationErrorLevel.Error, this, context.CurrentSource, value);
                    context.Errors.Add(error);
                    return;
                }
            }
        }
    }
}

namespace SelleZo.Sequence.ComponentModel
{
    /// <summary>
    /// Represents a <see cref="ValidationProvider"/> for <see cref="EntityQueryReferenceBuilder"/> instances.
    /// </summary>
    internal sealed class EntityQueryReferenceBuilderValidationProvider : ValidationProvider
    {
        /// <summary>
        /// Checks that a query reference's path names an existing container and query in the
        /// workspace.
        /// </summary>
        private class EntityQueryReferenceBuilderValidator : Validator
        {
            private EntityQueryReferenceBuilder Instance => (EntityQueryReferenceBuilder)base.Instance;

            public EntityQueryReferenceBuilderValidator(EntityQueryReferenceBuilder instance) : base(instance)
            {
            }

            protected override void ValidateInstance(ValidationContext context)
            {
                // If this EntityQuery has not a ModelNamespace specified, it could not be validate
                // because it could be part of a data model spread across several files.
                string mns = context.State["ModelNamespace"] as string;
                if (!string.IsNullOrEmpty(mns))
                {
                    var modelNamespace = new EntityNamespace(mns);

                    var workspace = (IEntityModelWorkspace)context.Provider.GetService(typeof(IEntityModelWorkspace));

                    // The part before the first slash is the container namespace, resolved
                    // relative to the model namespace; a path without a slash is reported as not found.
                    if (Instance.ReferencePath.IndexOf("/") < 0)
                    {
                        // The whole path is formatted into both placeholders because no query name
                        // can be split out of it.
                        context.Errors.Add(new ValidationError(string.Format(RsEx.CmValQueryReferencePathNotFound, Instance.ReferencePath, Instance.ReferencePath), ValidationErrorLevel.FatalError, null, context.SourceFullPath, Instance));
                        return;
                    }
                    var itemNamespace = new EntityNamespace(Instance.ReferencePath.Substring(0, Instance.ReferencePath.IndexOf("/")));

                    var containerNamespace = modelNamespace.MakeAbsolute(itemNamespace);

                    try
                    {
                        var container = workspace.GetContainer(containerNamespace);
                        if (container == null)
                        {
                            string message = string.Format(RsEx.ExDataModelNotExist, containerNamespace, modelNamespace);
                            context.Errors.Add(new ValidationError(message, ValidationErrorLevel.FatalError, null, context.CurrentSource, containerNamespace));
                            return;
                        }

                        // Everything after the first slash is the query name, so "Sales/Orders"
                        // gives container "Sales" and query "Orders"; any further slashes stay in
                        // the query name.
                        string queryName = Instance.ReferencePath.Substring(Instance.ReferencePath.IndexOf("/") + 1);

                        // The match is exact and case-sensitive on LocalName, unlike the
                        // case-insensitive duplicate check on query names.
                        if (!container.Queries.Any(q => { return queryName == q.Name.LocalName; }))
                        {
                            var error = new ValidationError(string.Format(RsEx.CmValQueryReferencePathNotFound, queryName, Instance.ReferencePath), ValidationErrorLevel.FatalError, null, context.SourceFullPath, Instance);
                            context.Errors.Add(error);
                        }
                    }
                    catch (System.InvalidOperationException ioex)
                    {
                        // An InvalidOperationException from the lookup is recorded as a fatal
                        // error with its message; other exceptions propagate.
                        context.Errors.Add(new ValidationError(ioex.Message, ValidationErrorLevel.FatalError, null, context.CurrentSource, containerNamespace));
                    }
                }
            }
        }

        public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
        {
            // Throws InvalidCastException if given anything other than an
            // EntityQueryReferenceBuilder.
            return new EntityQueryReferenceBuilderValidator((EntityQueryReferenceBuilder)instance);
        }
    }
}
