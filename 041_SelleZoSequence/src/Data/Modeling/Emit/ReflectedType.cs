/*
 * Presents a type to reflection-based code in one of two modes. Built from a CLR type, it forwards
 * almost every Type member to that type. Built from a name and a base type, it is a synthetic
 * type: it answers from its own member list and attribute provider, and throws
 * NotSupportedException where it has nothing to give. The explicit IReflectedType,
 * IReflectedMember and IReflectedAttributeProvider members always read the member list, attribute
 * provider and declaring type kept here, in both modes. So members and attributes added through
 * them are seen by the Type API only on a synthetic type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace SelleZo.Sequence.Data.Modeling.Emit
{
    internal class ReflectedType : Type, IReflectedType
    {
        /// <summary>
        /// Set only by the CLR-type constructor. A non-null value selects forwarding mode in every
        /// override below.
        /// </summary>
        private Type underlyingReflectedType;
        /// <summary>
        /// In forwarding mode this equals the wrapped type, yet BaseType then reports the wrapped
        /// type's own base. Only the synthetic branches of BaseType and IsAssignableFrom read this
        /// field.
        /// </summary>
        private Type baseType;
        /// <summary>
        /// Returned by IReflectedMember.DeclaringType in both modes; Type.DeclaringType ignores it.
        /// </summary>
        private IReflectedType declaringType;
        private string name;

        /// <summary>
        /// Holds everything added through IReflectedType: properties, fields, constructors and
        /// nested ReflectedType instances alike. Each lookup filters it by concrete class.
        /// </summary>
        private List<IReflectedMember> members;
        private IReflectedAttributeProvider attributeProvider;

        /// <summary>
        /// Forwarding constructor: the name comes from the wrapped type. The custom attributes
        /// reach only the attribute provider, so Type.GetCustomAttributes on this object returns
        /// the wrapped type's attributes, not these.
        /// </summary>
        internal ReflectedType(Type baseType, IReflectedType declaringType, params Attribute[] customAttributes)
            : this(customAttributes)
        {
            name = baseType.Name;
            this.baseType = baseType;
            this.declaringType = declaringType;
            this.underlyingReflectedType = baseType;
        }

        /// <summary>
        /// Synthetic constructor. It adds a single ReflectedConstructor, so GetConstructors and
        /// GetConstructor return one constructor.
        /// </summary>
        internal ReflectedType(string name, Type baseType, IReflectedType declaringType, params Attribute[] customAttributes)
            : this(customAttributes)
        {
            this.name = name;
            this.baseType = baseType;
            this.declaringType = declaringType;
            this.underlyingReflectedType = null;

            this.members.Add(new ReflectedConstructor(this));
            this.attributeProvider = new ReflectedAttributeProvider(customAttributes);
        }

        /// <summary>
        /// Runs before either constructor body, which is why members and attributeProvider are
        /// already set when those bodies use them.
        /// </summary>
        private ReflectedType(params Attribute[] customAttributes)
        {
            this.attributeProvider = new ReflectedAttributeProvider(customAttributes);
            this.members = new List<IReflectedMember>();
        }

        #region Type overrides

        public override string Name
        {
            get
            {
                if (underlyingReflectedType != null)
                {
                    return underlyingReflectedType.Name;
                }

                return this.name;
            }
        }

        public override string AssemblyQualifiedName
        {
            get
            {
                if (underlyingReflectedType != null)
                {
                    return underlyingReflectedType.AssemblyQualifiedName;
                }

                // A synthetic type has no assembly-qualified name, so any code that reads it needs
                // a forwarded type.
                throw new NotSupportedException("AssemblyQualifiedName");
            }
        }

        public override Type BaseType
        {
            get
            {
                if (underlyingReflectedType != null)
                {
                    return underlyingReflectedType.BaseType;
                }

                return baseType;
            }
        }

        public override Type DeclaringType
        {
            get
            {
                if (underlyingReflectedType != null)
                {
                    return underlyingReflectedType.DeclaringType;
                }

                throw new NotSupportedException("DeclaringType");
            }
        }

        public override string FullName
        {
            get
            {
                if (underlyingReflectedType != null)
                {
                    return underlyingReflectedType.FullName; 
                }

                // A synthetic FullName is the bare name with no namespace, which matches the empty
                // Namespace below.
                return this.name;
            }
        }

        public override Guid GUID
        {
            get
            {
                if (underlyingReflectedType != null)
                {
                    return underlyingReflectedType.GUID;
                }

                throw new NotSupportedException("GUID");
            }
        }

        public override Assembly Assembly
        {
            get
            {
                if (underlyingReflectedType != null)
                {
                    return underlyingReflectedType.Assembly;
                }

                // A synthetic type reports a null Assembly, while Module throws; callers must
                // handle both.
                return null;
            }
        }

        public override string Namespace
        {
            get
            {
                if (underlyingReflectedType != null)
                {
                    return underlyingReflectedType.Namespace;
                }

                return String.Empty;
            }
        }

        public override Type UnderlyingSystemType
        {
            get
            {
                if (underlyingReflectedType != null)
                {
                    return underlyingReflectedType.UnderlyingSystemType;
                }

                // A synthetic type has no runtime type of its own, so it stands in as its own
                // underlying system type.
                return this;
            }
        }

        public override Module Module
        {
            get
            {
                if (underlyingReflectedType != null)
                {
                    return underlyingReflectedType.Module;
                }

                throw new NotSupportedException("Module");
            }
        }

        public override bool IsGenericType
        {
            get
            {
                return underlyingReflectedType != null && underlyingReflectedType.IsGenericType;
            }
        }

        public override ConstructorInfo[] GetConstructors(BindingFlags bindingAttr)
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.GetConstructors(bindingAttr);
            }

            // Synthetic mode ignores bindingAttr and returns every ReflectedConstructor in the
            // list, which the synthetic constructor seeds with one.
            var constructors = this.members.OfType<ReflectedConstructor>().ToArray();
            return constructors;
        }

        public override Type GetElementType()
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.GetElementType();
            }

            throw new NotSupportedException("GetElementType");
        }

        public override EventInfo GetEvent(string name, BindingFlags bindingAttr)
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.GetEvent(name, bindingAttr);
            }

            throw new NotSupportedException("GetEvent");
        }

        public override EventInfo[] GetEvents(BindingFlags bindingAttr)
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.GetEvents(bindingAttr);
            }

            throw new NotSupportedException("GetEvents");
        }

        public override FieldInfo GetField(string name, BindingFlags bindingAttr)
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.GetField(name, bindingAttr);
            }

            // The name match ignores case, unlike the IReflectedType lookups further down, and
            // bindingAttr is not consulted.
            return this.members.OfType<ReflectedField>().FirstOrDefault(p => String.Compare(p.Name, name, true) == 0);
        }

        public override FieldInfo[] GetFields(BindingFlags bindingAttr)
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.GetFields(bindingAttr);
            }

            var fields = this.members.OfType<ReflectedField>().ToArray();
            return fields;
        }

        public override Type GetInterface(string name, bool ignoreCase)
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.GetInterface(name, ignoreCase);
            }

            throw new NotSupportedException("GetInterface");
        }

        public override Type[] GetInterfaces()
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.GetInterfaces();
            }

            // Returns an empty array rather than throwing, so interface scans over a synthetic
            // type simply find nothing.
            return new Type[0];
        }

        public override MemberInfo[] GetMembers(BindingFlags bindingAttr)
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.GetMembers(bindingAttr);
            }

            // Cast throws InvalidCastException if a member added through AddMember is not a
            // MemberInfo.
            return this.members.Cast<MemberInfo>().ToArray();
        }

        public override MethodInfo[] GetMethods(BindingFlags bindingAttr)
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.GetMethods(bindingAttr);
            }

            // Methods are not answered in synthetic mode, whatever has been added to the member
            // list.
            throw new NotSupportedException("GetMethods");
        }

        public override Type GetNestedType(string name, BindingFlags bindingAttr)
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.GetNestedType(name, bindingAttr);
            }

            throw new NotSupportedException("GetNestedType");
        }

        public override Type[] GetNestedTypes(BindingFlags bindingAttr)
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.GetNestedTypes(bindingAttr);
            }

            throw new NotSupportedException("GetNestedTypes");
        }

        public override PropertyInfo[] GetProperties(BindingFlags bindings)
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.GetProperties(bindings);
            }

            var properties = this.members.OfType<ReflectedProperty>().ToArray();
            return properties;
        }

        public override object InvokeMember(string name, BindingFlags invokeAttr, Binder binder, object target, object[] args, ParameterModifier[] modifiers, CultureInfo culture, string[] namedParameters)
        {
            if (underlyingReflectedType != null)
            {
                // Only the name, flags, binder, target and args are passed on; modifiers, culture
                // and named parameters are dropped.
                return underlyingReflectedType.InvokeMember(name, invokeAttr, binder, target, args);
            }

            throw new NotSupportedException("InvokeMember");
        }

        public override object[] GetCustomAttributes(Type attributeType, bool inherit)
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.GetCustomAttributes(attributeType, inherit);
            }

            // Synthetic mode ignores inherit. The attributes are the ones given to the constructor
            // plus any added through AddAttribute.
            var attributes = this.attributeProvider.GetAttributes(attributeType);
            return attributes;
        }

        public override object[] GetCustomAttributes(bool inherit)
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.GetCustomAttributes(inherit);
            }

            var attributes = this.attributeProvider.GetAttributes();
            return attributes;
        }

        public override bool IsDefined(Type attributeType, bool inherit)
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.IsDefined(attributeType, inherit);
            }

            // True when the provider returns an attribute of that type; inherit is ignored.
            return this.attributeProvider.GetAttribute(attributeType) != null;
        }

        public override MemberInfo[] GetMember(string name, MemberTypes type, BindingFlags bindingAttr)
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.GetMember(name, type, bindingAttr);
            }

            // Only properties are searched, by exact case-sensitive name, and the member type and
            // binding flags are ignored. For example, GetMember("Id", ...) finds a property Id,
            // but not a field Id or a property id.
            var members = this.members.OfType<ReflectedProperty>().Where(p => p.Name == name).ToArray();
            return members;
        }

        public override bool IsAssignableFrom(Type c)
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.IsAssignableFrom(c);
            }

            // A synthetic type accepts whatever its base type accepts. With a null base type it
            // returns false for every argument.
            return baseType != null && baseType.IsAssignableFrom(c);
        }

        #region Protected overrides

        protected override TypeAttributes GetAttributeFlagsImpl()
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.Attributes;
            }

            // NotPublic is zero, so a synthetic type reports no attribute flags at all.
            return TypeAttributes.NotPublic;
        }

        protected override ConstructorInfo GetConstructorImpl(BindingFlags bindingAttr, Binder binder, CallingConventions callConvention, Type[] types, ParameterModifier[] modifiers)
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.GetConstructor(bindingAttr, binder, callConvention, types, modifiers);
            }

            // Ignores the requested signature and returns the first constructor, or null if the
            // list has none.
            return this.members.OfType<ReflectedConstructor>().FirstOrDefault();
        }

        protected override MethodInfo GetMethodImpl(string name, BindingFlags bindingAttr, Binder binder, CallingConventions callConvention, Type[] types, ParameterModifier[] modifiers)
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.GetMethod(name, bindingAttr, binder, callConvention, types, modifiers); 
            }

            throw new NotSupportedException("GetMethodImpl");
        }

        protected override PropertyInfo GetPropertyImpl(string name, BindingFlags bindingAttr, Binder binder, Type returnType, Type[] types, ParameterModifier[] modifiers)
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.GetProperty(name, bindingAttr, binder, returnType, types, modifiers);
            }

            // Case-insensitive like GetField: a request for orderid finds a property named
            // OrderId.
            return this.members.OfType<ReflectedProperty>().FirstOrDefault(p => String.Compare(p.Name, name, true) == 0);
        }

        protected override bool HasElementTypeImpl()
        {
            // A synthetic type reports no element type and no array, but the next four checks
            // throw instead of answering false. Reading IsPrimitive or IsByRef on one fails.
            return underlyingReflectedType != null ? underlyingReflectedType.HasElementType : false;
        }

        protected override bool IsArrayImpl()
        {
            return underlyingReflectedType != null ? underlyingReflectedType.IsArray : false;
        }

        protected override bool IsByRefImpl()
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.IsByRef;
            }

            throw new NotSupportedException("IsByRefImpl");
        }

        protected override bool IsCOMObjectImpl()
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.IsCOMObject;
            }

            throw new NotSupportedException("IsCOMObjectImpl");
        }

        protected override bool IsPointerImpl()
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.IsPointer;
            }

            throw new NotSupportedException("IsPointerImpl");
        }

        protected override bool IsPrimitiveImpl()
        {
            if (underlyingReflectedType != null)
            {
                return underlyingReflectedType.IsPrimitive;
            }

            throw new NotSupportedException("IsPrimitiveImpl");
        }

        #endregion

        #endregion

        #region IReflectedAttributeProvider Members

        /// <summary>
        /// These always use the local provider, in forwarding mode too. That is the only place the
        /// attributes passed to the forwarding constructor can be read.
        /// </summary>
        Attribute[] IReflectedAttributeProvider.GetAttributes()
        {
            return this.attributeProvider.GetAttributes();
        }

        Attribute[] IReflectedAttributeProvider.GetAttributes(Type attributeType)
        {
            return this.attributeProvider.GetAttributes(attributeType);
        }

        Attribute IReflectedAttributeProvider.GetAttribute(Type attributeType)
        {
            return this.attributeProvider.GetAttribute(attributeType);
        }

        /// <summary>
        /// An added attribute becomes visible to Type.GetCustomAttributes only on a synthetic type.
        /// </summary>
        void IReflectedAttributeProvider.AddAttribute(Attribute attribute)
        {
            this.attributeProvider.AddAttribute(attribute);
        }

        #endregion

        #region IReflectedMember Members

        string IReflectedMember.Name
        {
            get
            {
                return this.Name;
            }
        }

        MemberInfo IReflectedMember.UnderlyingMember
        {
            get
            {
                // Null in both modes, even when a CLR type is wrapped; the wrapped type is exposed
                // through IReflectedType.UnderlyingType instead.
                return null;
            }
        }

        IReflectedType IReflectedMember.DeclaringType
        {
            get
            {
                // Unlike Type.DeclaringType, this gives the reflected parent passed to the
                // constructor, such as the context type of an entity type.
                return this.declaringType;
            }
        }

        #endregion

        #region IReflectedType Members

        Type IReflectedType.UnderlyingType
        {
            get
            {
                if (underlyingReflectedType != null)
                {
                    return underlyingReflectedType;
                }

                // A synthetic type returns itself, in step with UnderlyingSystemType.
                return this;
            }
        }

        /// <summary>
        /// Appends without checking names. If a second member has an existing name, the first one
        /// added wins in the FirstOrDefault lookups below.
        /// </summary>
        void IReflectedType.AddMember(IReflectedMember member)
        {
            if (this.members != null)
            {
                this.members.Add(member);
            }
        }

        IReflectedProperty[] IReflectedType.GetProperties()
        {
            if (this.members != null)
            {
                // Returns only concrete ReflectedProperty instances from the member list, even
                // when a CLR type is wrapped. The CLR type's own properties appear here only once
                // they have been added.
                return this.members.OfType<ReflectedProperty>().ToArray();
            }

            return new IReflectedProperty[0];
        }

        IReflectedProperty IReflectedType.GetProperty(string memberName)
        {
            if (this.members != null)
            {
                // Exact case-sensitive match, unlike the Type.GetProperty path above.
                return this.members.OfType<ReflectedProperty>().FirstOrDefault(p => p.Name == memberName);
            }

            return null;
        }

        IReflectedMember[] IReflectedType.GetMembers()
        {
            if (this.members != null)
            {
                return this.members.ToArray();
            }

            return new IReflectedMember[0];
        }

        IReflectedMember IReflectedType.GetMember(string memberName)
        {
            if (this.members != null)
            {
                // Searches every kind of member, nested types included, and returns the first with
                // that exact name.
                return this.members.FirstOrDefault(p => p.Name == memberName);
            }

            return null;
        }

        IEnumerable<IReflectedType> IReflectedType.GetNestedTypes()
        {
            if (this.members != null)
            {
                // Only ReflectedType instances count. A nested type added as some other
                // IReflectedType implementation is stored but is not returned here or by
                // GetNestedType.
                return this.members.OfType<ReflectedType>().ToArray();
            }

            return new IReflectedType[0];
        }

        IReflectedType IReflectedType.GetNestedType(string typeName)
        {
            if (this.members != null)
            {
                return this.members.OfType<ReflectedType>().FirstOrDefault(p => p.Name == typeName);
            }

            return null;
        }

        void IReflectedType.AddNestedType(IReflectedType type)
        {
            if (this.members != null)
            {
                // Nested types share the member list with properties and constructors, so
                // GetMembers returns them too.
                this.members.Add(type);
            }
        }

        #endregion
    }
}
