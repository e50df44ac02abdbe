/*
 * Exposes an entity type's scalar mapped properties by name as compiled delegates, so that values
 * can be read and written on any instance without per-call reflection. The constructor scans the
 * type once and fills one getter table and one setter table, each keyed by property name.
 * GetValue, Get, SetValue and Set look a name up in these tables. ContainsGet and ContainsSet tell
 * a caller which table holds a name. Each delegate is built only after its accessor passes
 * validation, which throws on any unsupported shape.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects.DataClasses;
using System.Linq.Expressions;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using SelleZo.Sequence.Data.Utility;

namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// Provides materialization for entities.
    /// </summary>
    internal sealed class EntityMaterializer
    {
        /// <summary>
        /// Keys are property names. A read-only property appears only in propGetters, and a
        /// property with only a setter appears only in propSetters.
        /// </summary>
        private Dictionary<string, Func<object, object>> propGetters;
        private Dictionary<string, Action<object, object>> propSetters;

        private Type type;

        internal EntityMaterializer(Type type)
        {
            this.type = type;

            propGetters = new Dictionary<string, Func<object, object>>();
            propSetters = new Dictionary<string, Action<object, object>>();
            // Both public and non-public instance properties are scanned, but only those carrying
            // EdmScalarPropertyAttribute, declared or inherited, are kept; navigation and unmarked
            // properties are ignored.
            foreach (var pi in type.GetProperties(
                    BindingFlags.GetProperty |
                    BindingFlags.SetProperty |
                    BindingFlags.NonPublic |
                    BindingFlags.Public |
                    BindingFlags.Instance))
            {
                if (pi.IsDefined(typeof(EdmScalarPropertyAttribute), true))
                {
                    if (pi.CanRead)
                    {
                        // Dictionary.Add throws if two kept properties report the same name, so a
                        // type with such a pair cannot be materialized.
                        propGetters.Add(pi.Name,
                            CreatePropertyGetter(pi.GetGetMethod(true)));
                    }

                    if (pi.CanWrite)
                    {
                        // GetSetMethod(true) also returns a private setter, so a property with a
                        // non-public set accessor is still writable here.
                        propSetters.Add(pi.Name,
                            CreatePropertySetter(pi.GetSetMethod(true)));
                    }
                }
            }
        }

        internal Type Type
        {
            get { return type; }
        }

        internal IEnumerable<string> PropertyGetters
        {
            get { return propGetters.Keys; }
        }

        internal IEnumerable<string> PropertySetters
        {
            get { return propSetters.Keys; }
        }

        /// <summary>
        /// An unknown name yields null, the same result as a known property whose value is null, so
        /// callers tell the two apart with ContainsGet.
        /// </summary>
        internal object GetValue(string propertyName, object owner)
        {
            Func<object, object> getter;
            propGetters.TryGetValue(propertyName, out getter);
            if (getter != null)
            {
                return getter(owner);
            }
            return null;
        }

        /// <summary>
        /// A non-null value is cast straight to U, which for boxed value types requires the exact
        /// type: a boxed int read as long throws InvalidCastException.
        /// </summary>
        internal U Get<U>(string propertyName, object owner)
        {
            var value = GetValue(propertyName, owner);
            if (value == null)
            {
                return default(U);
            }
            return (U)value;
        }

        /// <summary>
        /// A name with no setter is ignored without error. Null is passed through unchanged, so for
        /// a non-nullable value-type property the unboxing conversion inside the compiled setter
        /// fails.
        /// </summary>
        internal void SetValue(string propertyName, object owner, object value)
        {
            Action<object, object> setter;
            propSetters.TryGetValue(propertyName, out setter);
            if (setter != null)
            {
                if (value != null)
                {
                    // Enum values are converted to their underlying integral type before being
                    // passed to the setter.
                    setter(owner, value.GetType().IsEnum
                        ? Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()))
                        : value);
                }
                else
                {
                    setter(owner, value);
                }
            }
        }

        internal void Set<U>(string propertyName, object owner, U value)
        {
            SetValue(propertyName, owner, value);
        }

        internal bool ContainsGet(string propertyName)
        {
            return propGetters.ContainsKey(propertyName);
        }

        internal bool ContainsSet(string propertyName)
        {
            return propSetters.ContainsKey(propertyName);
        }

        #region EntityPropertyInfo Helpers

        private static Func<object, object> CreatePropertyGetter(MethodInfo mi)
        {
            ValidateGetterProperty(mi);
            // Builds (object o) => (object)((DeclaringType)o).getter(), which boxes value-type
            // results so that every getter shares one delegate type.
            var p = Expression.Parameter(typeof(object), "Name");
            var dynamicFunc = Expression.Lambda(
                Expression.Convert(
                    Expression.Call(Expression.Convert(p, mi.DeclaringType), mi),
                typeof(object)), p).Compile();

            return (Func<object, object>)dynamicFunc;
        }

        private static Action<object, object> CreatePropertySetter(MethodInfo mi)
        {
            Type realType;
            ValidateSetterProperty(mi, out realType);
            // Builds (object i, object v) => ((DeclaringType)i).setter((ParameterType)v). The cast
            // to the parameter type is why SetValue first turns enum values into their underlying
            // type.
            var instance = Expression.Parameter(typeof(object), "Instance");
            var value = Expression.Parameter(typeof(object), "Value");
            var dynamicAction = Expression.Lambda(
                Expression.Call(
                    Expression.Convert(instance, mi.DeclaringType),
                    mi,
                    Expression.Convert(value, realType)),
                instance, value).Compile();

            return (Action<object, object>)dynamicAction;
        }

        #endregion

        #region EntityPropertyInfo Validation

        /// <summary>
        /// Each Throw helper always throws, so the first failed check ends validation. Accepted
        /// getters are non-static instance methods on a reference type, with no parameters and a
        /// non-void, non-pointer return type.
        /// </summary>
        private static void ValidateGetterProperty(MethodInfo mi)
        {
            if (mi == null)
            {
                ThrowPropertyNoGetter();
            }
            else if (mi.IsStatic)
            {
                ThrowPropertyIsStatic();
            }
            else if (mi.DeclaringType.IsValueType)
            {
                ThrowPropertyDeclaringTypeIsValueType();
            }

            var p = mi.GetParameters();
            if (p.Length != 0)
            {
                ThrowPropertyIsIndexed();
            }

            var realType = mi.ReturnType;
            if (realType == null || realType == typeof(void))
            {
                ThrowPropertyUnsupportedForm();
            }
            else if (realType.IsPointer)
            {
                ThrowPropertyUnsupportedType();
            }
        }

        private static void ValidateSetterProperty(MethodInfo mi, out Type realType)
        {
            if (mi == null)
            {
                ThrowPropertyNoSetter();
            }
            else if (mi.IsStatic)
            {
                ThrowPropertyIsStatic();
            }
            else if (mi.DeclaringType.IsValueType)
            {
                ThrowPropertyDeclaringTypeIsValueType();
            }

            var p = mi.GetParameters();
            // A setter must take exactly one parameter; any other count is treated as an indexed
            // property.
            if (p == null || 1 != p.Length)
            {
                ThrowPropertyIsIndexed();
            }
            // realType first holds the return type only to require void, then is reassigned to the
            // parameter type, which the caller uses as the conversion target.
            realType = mi.ReturnType;
            if (realType != null && realType != typeof(void))
            {
                ThrowPropertyUnsupportedForm();
            }
            realType = p[0].ParameterType;

            if (realType.IsPointer)
            {
                ThrowPropertyUnsupportedType();
            }
        }

        #endregion

        #region Throw Helpers

        /// <summary>
        /// Each helper throws the exception built by DbThrowUtil.
        /// </summary>
        private static void ThrowPropertyDeclaringTypeIsValueType()
        {
            throw DbThrowUtil.PropertyDeclaringTypeIsValueType();
        }

        private static void ThrowPropertyIsIndexed()
        {
            throw DbThrowUtil.PropertyIsIndexed();
        }

        private static void ThrowPropertyIsStatic()
        {
            throw DbThrowUtil.PropertyIsStatic();
        }

        private static void ThrowPropertyNoGetter()
        {
            throw DbThrowUtil.PropertyNoGetter();
        }

        private static void ThrowPropertyNoSetter()
        {
            throw DbThrowUtil.PropertyNoSetter();
        }

        private static void ThrowPropertyUnsupportedForm()
        {
            throw DbThrowUtil.PropertyUnsupportedForm();
        }

        private static void ThrowPropertyUnsupportedType()
        {
            throw DbThrowUtil.PropertyUnsupportedType();
        }

        #endregion

        /// <summary>
        /// Static permission objects for the named FullTrust set and for reflection member access;
        /// nothing in this class demands or asserts them.
        /// </summary>
        internal static readonly NamedPermissionSet
            FullTrustPermission = new NamedPermissionSet("FullTrust");

        internal static readonly ReflectionPermission
            MemberAccessReflectionPermission = new ReflectionPermission(ReflectionPermissionFlag.MemberAccess);
    }
}
