using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Dynamic
{
	/// <summary>
	/// Reflects the types a type resolver offers: which of them are proxy types and which of their
	/// methods can be called through a proxy. A method is named by its signature
	/// (<see cref="MethodInfo.ToString"/>), as <see cref="DynamicMethod.Signature"/> gives it.
	/// </summary>
	public abstract class DynamicProxyReflector : IDynamicProxyReflector
	{
		private readonly IDynamicProxyTypeResolver typeResolver;
		private readonly ConcurrentDictionary<Type, MethodInfo[]> methods = new ConcurrentDictionary<Type, MethodInfo[]>();

		protected DynamicProxyReflector(IDynamicProxyTypeResolver typeResolver)
		{
			Guard.ArgumentNotNull("typeResolver", typeResolver);
			this.typeResolver = typeResolver;
		}

		public IDynamicProxyTypeResolver TypeResolver
		{
			get { return typeResolver; }
		}

		public IEnumerable<Type> GetTypes()
		{
			return typeResolver.GetTypes();
		}

		/// <summary>
		/// The known types that can be stored in the member (a property, field or parameter).
		/// </summary>
		public IEnumerable<Type> GetTypes(MemberInfo member)
		{
			Type memberType = GetMemberType(member);
			if (memberType == null)
				return GetTypes();

			return GetTypes().Where(t => memberType.IsAssignableFrom(t));
		}

		public Type GetType(string typeName)
		{
			return typeResolver.ResolveType(typeName);
		}

		public IEnumerable<Type> GetDerivedTypes(Type baseType, MemberInfo member)
		{
			Guard.ArgumentNotNull("baseType", baseType);
			return GetTypes(member).Where(t => t != baseType && baseType.IsAssignableFrom(t));
		}

		public IEnumerable<Type> GetProxyTypes()
		{
			return GetTypes().Where(IsProxyType);
		}

		/// <summary>
		/// Null when the name resolves to no type or to a type that is no proxy type.
		/// </summary>
		public Type GetProxyType(string typeName)
		{
			Type type = GetType(typeName);
			return type != null && IsProxyType(type) ? type : null;
		}

		public IEnumerable<MethodInfo> GetMethods(string typeName)
		{
			Type type = GetProxyType(typeName);
			if (type == null)
				throw ThrowUtil.DynamicProxyTypeDoesNotExist(typeName);

			return GetMethods(type);
		}

		public IEnumerable<MethodInfo> GetMethods(Type type)
		{
			Guard.ArgumentNotNull("type", type);
			return methods.GetOrAdd(type, t => t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
				.Where(m => !m.IsSpecialName && m.DeclaringType != typeof(object) && IsProxyMethod(m))
				.ToArray());
		}

		public MethodInfo GetMethod(string typeName, string methodSignature)
		{
			Type type = GetProxyType(typeName);
			if (type == null)
				throw ThrowUtil.DynamicProxyTypeDoesNotExist(typeName);

			return GetMethod(type, methodSignature);
		}

		/// <summary>
		/// Throws when the type has no proxy method of the signature.
		/// </summary>
		public MethodInfo GetMethod(Type type, string methodSignature)
		{
			MethodInfo method = GetMethods(type).FirstOrDefault(m => m.ToString() == methodSignature);
			if (method == null)
				throw ThrowUtil.DynamicProxyMethodDoesNotExist(type, methodSignature);

			return method;
		}

		public bool IsKnownType(Type type)
		{
			return type != null && GetTypes().Contains(type);
		}

		public bool IsKnownProxyType(Type type)
		{
			return IsKnownType(type) && IsProxyType(type);
		}

		public string GetTypeName(Type type)
		{
			return typeResolver.ResolveTypeName(type);
		}

		/// <summary>
		/// Whether a known type is a proxy type, whose methods are called through a proxy.
		/// </summary>
		protected abstract bool IsProxyType(Type type);

		/// <summary>
		/// Whether a public method of a proxy type (not one of <see cref="object"/>'s, nor an
		/// accessor) is offered; by default every one is.
		/// </summary>
		protected virtual bool IsProxyMethod(MethodInfo method)
		{
			return true;
		}

		private static Type GetMemberType(MemberInfo member)
		{
			if (member is PropertyInfo)
				return ((PropertyInfo)member).PropertyType;
			if (member is FieldInfo)
				return ((FieldInfo)member).FieldType;
			if (member is MethodInfo)
				return ((MethodInfo)member).ReturnType;
			if (member is Type)
				return (Type)member;
			return null;
		}
	}
}
