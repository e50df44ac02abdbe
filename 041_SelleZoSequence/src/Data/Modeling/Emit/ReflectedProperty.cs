/*
 * Presents a property to reflection consumers either by wrapping an existing PropertyInfo or by
 * standing in for a property defined only by name and type. That second kind is read and written
 * through getter and setter delegates. Each PropertyInfo override forwards to the wrapped property
 * when one is present and otherwise answers from the local fields. In delegate mode the accessors
 * are placeholder MethodInfo objects from the nested GetSetMethodInfo class, which carry a name
 * and report as public but cannot be invoked. Values move only through GetValue and SetValue,
 * which call the delegates with the property name. The IReflectedAttributeProvider members use the
 * local attribute provider whichever mode is active.
 */
namespace SelleZo.Sequence.Data.Modeling.Emit
{
    using System;
    using System.Reflection;

    internal class ReflectedProperty : PropertyInfo, IReflectedProperty
    {
        /// <summary>
        /// Non-null selects wrapping mode for every PropertyInfo override.
        /// </summary>
        private PropertyInfo underlyingReflectedProperty;
        private IReflectedType declaringType;
        private String name;
        private MethodInfo getMethodInfo;
        private MethodInfo setMethodInfo;
        private IReflectedAttributeProvider attributeProvider;
        /// <summary>
        /// Called with the property name and the target object; when null, GetValue throws in
        /// delegate mode.
        /// </summary>
        private Func<string, object, object> getter;
        /// <summary>
        /// Called with the property name, the target object and the new value; when null, SetValue
        /// throws in delegate mode.
        /// </summary>
        private Action<string, object, object> setter;
        private Type propertyType;

        #region Constructors

        /// <summary>
        /// Wrapping mode stores only the wrapped property and the declaring type, leaving the
        /// accessor stubs, delegates and propertyType null.
        /// </summary>
        internal ReflectedProperty(PropertyInfo baseProperty, IReflectedType declaringType, params Attribute[] customAttributes)
            : this(customAttributes)
        {
            this.underlyingReflectedProperty = baseProperty;
            this.declaringType = declaringType;
        }

        /// <summary>
        /// Delegate mode. For a property named Count this builds stubs named get_Count and
        /// set_Count. The stubs receive propertyType in their declaringType slot, so their
        /// DeclaringType reports the property's own type, not declaringType.UnderlyingType.
        /// </summary>
        internal ReflectedProperty(string name, Type propertyType, IReflectedType declaringType, Func<string, object, object> getter, Action<string, object, object> setter, params Attribute[] customAttributes)
            : this(customAttributes)
        {
            this.underlyingReflectedProperty = null;
            this.name = name;
            this.propertyType = propertyType;
            this.declaringType = declaringType;
            this.getter = getter;
            this.setter = setter;
            this.getMethodInfo = new GetSetMethodInfo("get_" + name, propertyType, null);
            this.setMethodInfo = new GetSetMethodInfo("set_" + name, propertyType, null);
        }

        /// <summary>
        /// Private, so every instance comes through one of the two mode constructors and has an
        /// attribute provider.
        /// </summary>
        private ReflectedProperty(params Attribute[] customAttributes)
        {
            this.attributeProvider = new ReflectedAttributeProvider(customAttributes);
        }

        #endregion Constructors

        #region Overrides

        public override string Name
        {
            get
            {
                if (this.underlyingReflectedProperty != null)
                {
                    return this.underlyingReflectedProperty.Name;
                }
                else
                {
                    return this.name;
                }
            }
        }

        public override Type ReflectedType
        {
            get
            {
                if (this.underlyingReflectedProperty != null)
                {
                    return this.underlyingReflectedProperty.ReflectedType;
                }
                else
                {
                    // No reflected type is tracked for delegate-mode properties.
                    return null;
                }
            }
        }

        public override Type PropertyType
        {
            get
            {
                if (this.underlyingReflectedProperty != null)
                {
                    return this.underlyingReflectedProperty.PropertyType;
                }
                else
                {
                    return this.propertyType;
                }
            }
        }

        public override Type DeclaringType
        {
            get
            {
                if (this.underlyingReflectedProperty != null)
                {
                    return this.underlyingReflectedProperty.DeclaringType;
                }
                else
                {
                    // Dereferences declaringType, so a delegate-mode property needs one.
                    return this.declaringType.UnderlyingType;
                }
            }
        }

        public override PropertyAttributes Attributes
        {
            get
            {
                if (this.underlyingReflectedProperty != null)
                {
                    return this.underlyingReflectedProperty.Attributes;
                }
                else
                {
                    // No special-name or default-value flags are reported in delegate mode.
                    return PropertyAttributes.None;
                }
            }
        }

        public override bool CanRead
        {
            get
            {
                if (this.underlyingReflectedProperty != null)
                {
                    return this.underlyingReflectedProperty.CanRead;
                }
                else
                {
                    // Reported true whether or not a getter delegate was supplied; a missing
                    // getter shows only when GetValue throws.
                    return true;
                }
            }
        }

        public override bool CanWrite
        {
            get
            {
                if (this.underlyingReflectedProperty != null)
                {
                    return this.underlyingReflectedProperty.CanWrite;
                }
                else
                {
                    // Reported true whether or not a setter delegate was supplied; a missing
                    // setter shows only when SetValue throws.
                    return true;
                }
            }
        }

        public override MethodInfo[] GetAccessors(bool nonPublic)
        {
            if (this.underlyingReflectedProperty != null)
            {
                return this.underlyingReflectedProperty.GetAccessors(nonPublic);
            }
            else
            {
                // No accessor array is built in delegate mode; GetGetMethod and GetSetMethod
                // return the stubs individually instead.
                throw new NotSupportedException("GetAccessors");
            }
        }

        public override MethodInfo GetGetMethod(bool nonPublic)
        {
            if (this.underlyingReflectedProperty != null)
            {
                return this.underlyingReflectedProperty.GetGetMethod(nonPublic);
            }
            else
            {
                // The nonPublic flag is ignored here; the stub reports as public in every case.
                return getMethodInfo;
            }
        }

        public override ParameterInfo[] GetIndexParameters()
        {
            if (this.underlyingReflectedProperty != null)
            {
                return this.underlyingReflectedProperty.GetIndexParameters();
            }
            else
            {
                // Delegate mode keeps no index parameter list, so this throws instead of returning
                // an empty array.
                throw new NotSupportedException("GetIndexParameters");
            }
        }

        public override MethodInfo GetSetMethod(bool nonPublic)
        {
            if (this.underlyingReflectedProperty != null)
            {
                return this.underlyingReflectedProperty.GetSetMethod(nonPublic);
            }
            else
            {
                return this.setMethodInfo;
            }
        }

        public override Object GetValue(Object obj, BindingFlags invokeAttr, Binder binder, Object[] index, System.Globalization.CultureInfo culture)
        {
            if (this.underlyingReflectedProperty != null)
            {
                return this.underlyingReflectedProperty.GetValue(obj, invokeAttr, binder, index, culture);
            }
            else
            {
                if (this.getter != null)
                {
                    // Binding flags, binder, index and culture are ignored; the getter receives
                    // only the property name and the target.
                    return this.getter(this.name, obj);
                }
                else
                {
                    throw new NotSupportedException("GetValue");
                }
            }
        }

        public override void SetValue(Object obj, Object value, BindingFlags invokeAttr, Binder binder, Object[] index, System.Globalization.CultureInfo culture)
        {
            if (this.underlyingReflectedProperty != null)
            {
                this.underlyingReflectedProperty.SetValue(obj, value, invokeAttr, binder, index, culture);
            }
            else
            {
                if (this.setter != null)
                {
                    // Binding flags, binder, index and culture are ignored; the setter receives
                    // only the name, the target and the value.
                    this.setter(this.name, obj, value);
                }
                else
                {
                    throw new NotSupportedException("SetValue");
                }
            }
        }

        public override Object[] GetCustomAttributes(Type attributeType, bool inherit)
        {
            if (this.underlyingReflectedProperty != null)
            {
                return this.underlyingReflectedProperty.GetCustomAttributes(attributeType, inherit);
            }

            // The inherit flag is ignored in delegate mode; only attributes passed to the
            // constructor or added later are searched.
            var attributes = this.attributeProvider.GetAttributes(attributeType);
            return attributes;
        }

        public override object[] GetCustomAttributes(bool inherit)
        {
            if (this.underlyingReflectedProperty != null)
            {
                return this.underlyingReflectedProperty.GetCustomAttributes(inherit);
            }

            var attributes = this.attributeProvider.GetAttributes();

            return attributes;
        }

        public override bool IsDefined(Type attributeType, bool inherit)
        {
            if (this.underlyingReflectedProperty != null)
            {
                return this.underlyingReflectedProperty.IsDefined(attributeType, inherit);
            }

            // Counts as defined when the provider finds a matching attribute.
            return this.attributeProvider.GetAttribute(attributeType) != null;
        }

        #endregion Overrides

        #region Implementation of IReflectedAttributeProvider

        /// <summary>
        /// Uses the local provider in both modes, so results can differ from GetCustomAttributes on
        /// a wrapped property.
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

        void IReflectedAttributeProvider.AddAttribute(Attribute attribute)
        {
            this.attributeProvider.AddAttribute(attribute);
        }

        #endregion Implementation of IReflectedAttributeProvider

        #region Implementation of IReflectedMember

        string IReflectedMember.Name
        {
            get { return this.Name; }
        }

        MemberInfo IReflectedMember.UnderlyingMember
        {
            get
            {
                if (this.underlyingReflectedProperty != null)
                {
                    return this.underlyingReflectedProperty;
                }

                // A delegate-mode property has no separate underlying member, so the wrapper
                // itself is returned.
                return this;
            }
        }

        IReflectedType IReflectedMember.DeclaringType
        {
            get { return this.declaringType; }
        }

        #endregion Implementation of IReflectedMember

        /// <summary>
        /// Minimal MethodInfo for delegate-mode accessors. Only Name, DeclaringType, Attributes,
        /// GetBaseDefinition and the attribute queries answer; every other member overridden here
        /// throws NotImplementedException.
        /// </summary>
        private class GetSetMethodInfo : MethodInfo
        {
            private MethodInfo baseDefinition;
            private Type declaringType;
            private String name;

            public GetSetMethodInfo(string name, Type declaringType, MethodInfo baseDefinition)
            {
                this.name = name;
                this.declaringType = declaringType;
                this.baseDefinition = baseDefinition;
            }

            public override MethodInfo GetBaseDefinition()
            {
                // Returns whatever was passed in, which ReflectedProperty sets to null.
                return this.baseDefinition;
            }

            public override ICustomAttributeProvider ReturnTypeCustomAttributes
            {
                get { throw new NotImplementedException("ReturnTypeCustomAttributes"); }
            }

            public override MethodAttributes Attributes
            {
                get
                {
                    return MethodAttributes.Public;
                }
            }

            public override MethodImplAttributes GetMethodImplementationFlags()
            {
                throw new NotImplementedException("GetMethodImplementationFlags");
            }

            public override ParameterInfo[] GetParameters()
            {
                throw new NotImplementedException();
            }

            public override object Invoke(object obj, BindingFlags invokeAttr, Binder binder, object[] parameters, System.Globalization.CultureInfo culture)
            {
                throw new NotImplementedException("Invoke");
            }

            public override RuntimeMethodHandle MethodHandle
            {
                get { throw new NotImplementedException("MethodHandle"); }
            }

            public override Type DeclaringType
            {
                get { return this.declaringType; }
            }

            public override object[] GetCustomAttributes(Type attributeType, bool inherit)
            {
                // The runtime type is Attribute[], so a caller casting the result to Attribute[]
                // succeeds. The filter type is irrelevant because the stub carries no attributes.
                object[] atts = new Attribute[0];
                return atts;
            }

            public override object[] GetCustomAttributes(bool inherit)
            {
                object[] atts = new Attribute[0];
                return atts;
            }

            public override bool IsDefined(Type attributeType, bool inherit)
            {
                // Matches the empty attribute arrays returned above.
                return false;
            }

            public override string Name
            {
                get { return this.name; }
            }

            public override Type ReflectedType
            {
                get { throw new NotImplementedException("ReflectedType"); }
            }
        }
    }
}
