/*
 * Builds an untyped reflected description of an entity context: a ReflectedType deriving from
 * IEntityContext, to which the model's queries, query references and data sources are added as
 * members and its entities as nested types. A query becomes a method when it takes parameters and
 * a property otherwise; Table and LookupTable kinds map to IDataTable and IDataQuery, and other
 * kinds to enumerable or IDataQueryView results. Entity types derive from IDataRow, and every one
 * of their properties reads and writes through the same UntypedContextMethods delegates. Both
 * query helpers throw when the context already has a member of that name, while data sources
 * attach to an existing member.
 */
namespace SelleZo.Sequence.Data.Modeling.Emit
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;
    using SelleZo.Sequence.DataAnnotations;
    using SelleZo.Sequence.Linq;
    using SelleZo.Sequence.Reflection;
    using SelleZo.Sequence.Utility;

    internal class UntypedContextTypeBuilder : ContextTypeBuilder
    {
        internal UntypedContextTypeBuilder(EntityModelBuilder model, IEntityModelWorkspace workspace)
            : base(model, workspace)
        {

        }
        protected override IReflectedType CreateContext(EntityNamespace ns)
        {
            // The context is named after the namespace's container and has no parent, whereas
            // entity types pass the context as theirs.
            return new ReflectedType(ns.Container, typeof(IEntityContext), null);
        }
        protected override void BuildQuery(IReflectedType contextType, EntityQueryBuilder builder)
        {
            IReflectedMember member = null;

            // Parameterizable queries become methods with typed parameters; all others become
            // properties.
            if (builder.IsParameterizable)
            {
                Type returnType;
                IReflectedMethod method = CreateQueryMethod(contextType, builder.Name, builder.Attribute, out returnType);
                // The return value is modeled as an unnamed parameter at position -1 flagged
                // Retval, and is added before the query's own parameters.
                IReflectedParameter returnParameter = new ReflectedParameter(null, returnType, method, -1, ParameterAttributes.Retval);

                method.AddParameter(returnParameter);

                foreach (EntityParameterBuilder parameter in builder.Parameters)
                {
                    ParameterAttributes attributes = ParameterAttributes.None;

                    // The mask flags are mapped independently, so a parameter flagged both In and
                    // Out gets both attributes, and one with neither gets None.
                    if ((parameter.Mask & EntityParameterMask.In) != 0)
                        attributes |= ParameterAttributes.In;

                    if ((parameter.Mask & EntityParameterMask.Out) != 0)
                        attributes |= ParameterAttributes.Out;

                    // The CLR type comes from the parameter's kind and nullability, and the
                    // parameter's own attribute travels with it.
                    IReflectedParameter qparameter = new ReflectedParameter(parameter.Name, EntityTypeKindConverter.GetType(parameter.TypeKind, parameter.Nullable), method, parameter.Position, attributes, new Attribute[] { parameter.Attribute });

                    method.AddParameter(qparameter);
                }

                member = method;
            }
            else
            {
                member = CreateQueryProperty(contextType, builder.Name, builder.Attribute);
            }

            contextType.AddMember(member);
        }
        protected override void BuildQueryReference(IReflectedType contextType, EntityQueryReferenceBuilder builder)
        {
            IReflectedMember member = null;

            // References get a new attribute carrying only the path and kind rather than an
            // attribute taken from the builder.
            EntityQueryAttribute queryAttribute = new EntityQueryAttribute()
            {
                ReferencePath = builder.ReferencePath,
                TypeKind = builder.TypeKind
            };

            // Table and LookupTable references become properties; any other kind becomes a
            // parameterless method that has only its return parameter.
            if (builder.TypeKind == EntityQueryTypeKind.Table || builder.TypeKind == EntityQueryTypeKind.LookupTable)
            {
                member = CreateQueryProperty(contextType, builder.Name, queryAttribute);
            }
            else
            {
                Type returnType;
                IReflectedMethod method = CreateQueryMethod(contextType, builder.Name, queryAttribute, out returnType);
                IReflectedParameter returnParameter = new ReflectedParameter(null, returnType, method, -1, ParameterAttributes.Retval);

                method.AddParameter(returnParameter);

                member = method;
            }

            contextType.AddMember(member);
        }
        protected override void BuildEntity(IReflectedType contextType, EntityTypeBuilder builder)
        {
            // Besides the builder's attribute, each entity type records its container namespace
            // and name in an EntityNameAttribute.
            IReflectedType entityType = new ReflectedType(builder.Name, typeof(IDataRow), contextType, new Attribute[]
            {
                builder.Attribute,
                new EntityNameAttribute(builder.Container.Namespace, builder.Name)
            });

            foreach (EntityMemberBuilder member in builder.Members)
            {
                IReflectedMember emember;

                // Plain properties and associations share the same data-row getter and setter
                // delegates; only the declared type differs.
                if (member is EntityPropertyBuilder)
                {
                    EntityPropertyBuilder prop = (EntityPropertyBuilder)member;

                    emember = new ReflectedProperty(prop.Name, EntityTypeKindConverter.GetType(prop.TypeKind, prop.Nullable), entityType, UntypedContextMethods.GetDataRowValue, UntypedContextMethods.SetDataRowValue, new Attribute[] { prop.Attribute });
                }
                else
                {
                    EntityAssociationBuilder assoc = (EntityAssociationBuilder)member;

                    if (assoc.TypeKind == EntityTypeKind.Attachment)
                    {
                        emember = new ReflectedProperty(assoc.Name, typeof(AttachmentEntity), entityType, UntypedContextMethods.GetDataRowValue, UntypedContextMethods.SetDataRowValue, new Attribute[] { assoc.Attribute });
                    }
                    else
                    {
                        // For example, a foreign key or a single association is typed IDataRow,
                        // while an association with IsForeignKey false and IsMany true is typed
                        // IList<IDataRow>.
                        emember = new ReflectedProperty(assoc.Name, assoc.IsForeignKey || !assoc.IsMany ? typeof(IDataRow) : typeof(IList<IDataRow>), entityType, UntypedContextMethods.GetDataRowValue, UntypedContextMethods.SetDataRowValue, new Attribute[] { assoc.Attribute });
                    }
                }

                entityType.AddMember(emember);
            }

            contextType.AddNestedType(entityType);
        }
        protected override void BuildDataSource(IReflectedType contextType, EntityDataSourceBuilder builder)
        {
            // When a member with this name already exists, such as a query property, it only gains
            // the data-source attribute; otherwise an untyped property with no accessors is
            // created for it.
            IReflectedMember member = contextType.GetMember(builder.Name);

            if (member == null)
            {
                member = new ReflectedProperty(builder.Name, null, contextType, null, null);
                contextType.AddMember(member);
            }

            member.AddAttribute(builder.Attribute);
        }

        private IReflectedProperty CreateQueryProperty(IReflectedType contextType, string queryName, EntityQueryAttribute queryAttribute)
        {
            // Duplicate names are rejected here, so a query cannot share a name with another
            // query.
            if (contextType.GetMember(queryName) != null)
                throw ThrowUtilEx.UntypedContextTypeBuilderMemberCanNotBeDefinedTwice(queryName);

            Type propType = null;
            Func<string, object, object> propOperation = null;

            // Table maps to IDataTable read through GetEntityTable, LookupTable to IDataQuery
            // through GetEntityQuery, and any other kind to IEnumerable run without parameters; no
            // setter is supplied.
            if (queryAttribute.TypeKind == EntityQueryTypeKind.Table)
            {
                propType = typeof(IDataTable);
                propOperation = UntypedContextMethods.GetEntityTable;
            }
            else if (queryAttribute.TypeKind == EntityQueryTypeKind.LookupTable)
            {
                propType = typeof(IDataQuery);
                propOperation = UntypedContextMethods.GetEntityQuery;
            }
            else
            {
                propType = typeof(IEnumerable);
                propOperation = UntypedContextMethods.ExecuteDataQueryNoParameters;
            }

            return new ReflectedProperty(queryName, propType, contextType, propOperation, null, queryAttribute);
        }
        private IReflectedMethod CreateQueryMethod(IReflectedType contextType, string queryName, EntityQueryAttribute queryAttribute, out Type returnType)
        {
            if (contextType.GetMember(queryName) != null)
                throw ThrowUtilEx.UntypedContextTypeBuilderMemberCanNotBeDefinedTwice(queryName);

            returnType = null;

            // The return types mirror the property mapping, except that the fallback is
            // IDataQueryView instead of IEnumerable.
            if (queryAttribute.TypeKind == EntityQueryTypeKind.Table)
            {
                returnType = typeof(IDataTable);
            }
            else if (queryAttribute.TypeKind == EntityQueryTypeKind.LookupTable)
            {
                returnType = typeof(IDataQuery);
            }
            else
            {
                returnType = typeof(IDataQueryView);
            }

            // Every query method runs through ExecuteDataQuery, and the return type goes back to
            // the caller through the out parameter so that it can build the Retval parameter.
            return new ReflectedMethod(queryName, contextType, UntypedContextMethods.ExecuteDataQuery, queryAttribute);
        }
    }
}
