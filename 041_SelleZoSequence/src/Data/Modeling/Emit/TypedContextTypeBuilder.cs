/*
 * Lays an entity model's definitions over an existing CLR context type. CreateContext wraps that
 * type in a forwarding ReflectedType. Each build step finds a member by name in the reflected
 * context's member list, or wraps the matching CLR property or method on first use and adds it
 * there; it then attaches the builder's attribute. Entity types are the context's nested classes,
 * wrapped with one reflected property per modeled member and added back as nested types. A name
 * with no matching CLR member throws InvalidOperationException, except for data sources, which
 * fall back to an untyped property.
 */
using System;
using System.Reflection;
using SelleZo.Sequence.DataAnnotations;

namespace SelleZo.Sequence.Data.Modeling.Emit
{
    /// <summary>
    /// Keeps the context type alongside the base builder state. The model's definitions are laid
    /// over the members of that CLR type as attributes: its properties and methods become the
    /// queries and data sources, its nested classes the entity types.
    /// </summary>
    internal sealed class TypedContextTypeBuilder : ContextTypeBuilder
    {
        /// <summary>
        /// When wrapping context members, both visibilities and both instance and static members
        /// are searched.
        /// </summary>
        private const BindingFlags MemberFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        private Type contextType;

        internal TypedContextTypeBuilder(EntityModelBuilder model, IEntityModelWorkspace workspace, Type contextType)
            : base(model, workspace)
        {
            this.contextType = contextType;
        }

        protected override IReflectedType CreateContext(EntityNamespace ns)
        {
            // No declaring type and no attributes: the wrapped context is the root that members
            // and entity types are added to.
            return new ReflectedType(this.contextType, null);
        }

        protected override void BuildQuery(IReflectedType contextType, EntityQueryBuilder builder)
        {
            var member = GetOrWrapMember(contextType, builder.Name);
            member.AddAttribute(builder.Attribute);

            // Only a method carries parameters. A modeled parameter with no parameter of that name
            // on the method is skipped without error.
            var method = member as IReflectedMethod;
            if (method != null)
            {
                foreach (EntityParameterBuilder parameter in builder.Parameters)
                {
                    var reflectedParameter = method.GetParameter(parameter.Name);
                    if (reflectedParameter != null)
                        reflectedParameter.AddAttribute(parameter.Attribute);
                }
            }
        }

        protected override void BuildQueryReference(IReflectedType contextType, EntityQueryReferenceBuilder builder)
        {
            // A reference gets a new EntityQueryAttribute holding just the reference path and type
            // kind, not an attribute from the builder.
            GetOrWrapMember(contextType, builder.Name).AddAttribute(new EntityQueryAttribute()
            {
                ReferencePath = builder.ReferencePath,
                TypeKind = builder.TypeKind
            });
        }

        protected override void BuildEntity(IReflectedType contextType, EntityTypeBuilder builder)
        {
            // Nested types are looked up on the CLR context, not the reflected one, so each entity
            // must be declared as a nested class of the context type.
            var clrType = this.contextType.GetNestedType(builder.Name, BindingFlags.Public | BindingFlags.NonPublic);
            if (clrType == null)
                throw new InvalidOperationException(string.Format("The context type {0} has no nested type {1}.", this.contextType, builder.Name));

            // Because this is a forwarding ReflectedType, the builder attribute and the
            // EntityNameAttribute can be read through IReflectedAttributeProvider but not through
            // Type.GetCustomAttributes.
            IReflectedType entityType = new ReflectedType(clrType, contextType, builder.Attribute, new EntityNameAttribute(builder.Container.Namespace, builder.Name));

            foreach (EntityMemberBuilder member in builder.Members)
            {
                // Only instance properties qualify, so a static property of that name throws just
                // like a missing one.
                var property = clrType.GetProperty(member.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (property == null)
                    throw new InvalidOperationException(string.Format("The entity type {0} has no property {1}.", clrType, member.Name));

                var propertyBuilder = member as EntityPropertyBuilder;
                // Any member that is not a property builder is cast to EntityAssociationBuilder,
                // so any other builder kind fails with InvalidCastException.
                Attribute attribute = propertyBuilder != null ? (Attribute)propertyBuilder.Attribute : ((EntityAssociationBuilder)member).Attribute;
                entityType.AddMember(new ReflectedProperty(property, entityType, attribute));
            }

            // Registered in the reflected context's member list, where
            // IReflectedType.GetNestedType finds it by exact name.
            contextType.AddNestedType(entityType);
        }

        /// <summary>
        /// A data source that the context type has no member for gets a property with no type, as
        /// in the untyped context.
        /// </summary>
        protected override void BuildDataSource(IReflectedType contextType, EntityDataSourceBuilder builder)
        {
            var member = contextType.GetMember(builder.Name) ?? WrapMember(contextType, builder.Name);
            if (member == null)
            {
                member = new ReflectedProperty(builder.Name, null, contextType, null, null);
                // Adding it to the context means a later lookup of the same name reuses this
                // property.
                contextType.AddMember(member);
            }

            member.AddAttribute(builder.Attribute);
        }

        private IReflectedMember GetOrWrapMember(IReflectedType contextType, string name)
        {
            // A member already in the reflected context is reused, so a name built twice ends up
            // with both attributes on one member.
            var member = contextType.GetMember(name) ?? WrapMember(contextType, name);
            if (member == null)
                throw new InvalidOperationException(string.Format("The context type {0} has no member {1}.", this.contextType, name));

            return member;
        }

        private IReflectedMember WrapMember(IReflectedType contextType, string name)
        {
            IReflectedMember member = null;

            // A property wins over a method of the same name. GetMethod with a name alone throws
            // AmbiguousMatchException when the context declares overloads of that name.
            var property = this.contextType.GetProperty(name, MemberFlags);
            if (property != null)
            {
                member = new ReflectedProperty(property, contextType);
            }
            else
            {
                var clrMethod = this.contextType.GetMethod(name, MemberFlags);
                if (clrMethod != null)
                {
                    IReflectedMethod method = new ReflectedMethod(clrMethod, contextType);
                    // Each CLR parameter is wrapped so that BuildQuery can attach parameter
                    // attributes by name.
                    foreach (var parameter in clrMethod.GetParameters())
                        method.AddParameter(new ReflectedParameter(parameter, method));

                    member = method;
                }
            }

            // Only a found member is registered. A null result goes back to the caller, which
            // decides whether to throw or fall back.
            if (member != null)
                contextType.AddMember(member);

            return member;
        }
    }
}
