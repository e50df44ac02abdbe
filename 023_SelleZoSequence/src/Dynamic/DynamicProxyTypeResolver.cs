using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Dynamic
{
	/// <summary>
	/// Resolves the public types of the given assemblies (usually a generated proxy assembly): a
	/// type of these assemblies is named by its full name, any other type by its assembly-qualified
	/// name.
	/// </summary>
	public class DynamicProxyTypeResolver : IDynamicProxyTypeResolver
	{
		private readonly Assembly[] assemblies;
		private Type[] types;
		private Dictionary<string, Type> typesByName;

		public DynamicProxyTypeResolver(Assembly assembly)
			: this(new Assembly[] { assembly })
		{
		}

		public DynamicProxyTypeResolver(Assembly[] assemblies)
		{
			Guard.ArgumentNotNull("assemblies", assemblies);
			this.assemblies = assemblies.Where(a => a != null).ToArray();
		}

		protected Assembly[] Assemblies
		{
			get { return assemblies; }
		}

		public Type[] GetTypes()
		{
			EnsureTypes();
			return (Type[])types.Clone();
		}

		/// <summary>
		/// A full name of one of the assemblies' public types gives that type; any other name is
		/// looked up as an assembly-qualified name, and null comes back when nothing has it.
		/// </summary>
		public virtual Type ResolveType(string typeName)
		{
			Guard.ArgumentNotNullOrEmpty("typeName", typeName);
			EnsureTypes();

			Type type;
			if (typesByName.TryGetValue(typeName, out type))
				return type;

			return Type.GetType(typeName, false);
		}

		public virtual string ResolveTypeName(Type type)
		{
			Guard.ArgumentNotNull("type", type);

			if (Array.IndexOf(assemblies, type.Assembly) >= 0)
				return type.FullName;

			return type.AssemblyQualifiedName;
		}

		/// <summary>
		/// Which of the assemblies' types are offered; by default the public top-level ones.
		/// </summary>
		protected virtual bool IsPublicType(Type type)
		{
			return type.IsPublic;
		}

		private void EnsureTypes()
		{
			if (types == null)
			{
				var list = assemblies.SelectMany(a => a.GetTypes()).Where(IsPublicType).ToArray();
				var byName = new Dictionary<string, Type>(StringComparer.Ordinal);
				foreach (var type in list)
					byName[type.FullName] = type;

				typesByName = byName;
				types = list;
			}
		}
	}
}
