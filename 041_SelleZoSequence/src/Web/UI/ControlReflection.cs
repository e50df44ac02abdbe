/*
 * Maps a control type to a companion type of the same name in a separately loaded reflection
 * assembly, and keeps one instance of it per type and inherit flag. EnsureInitialized loads that
 * assembly once, before any cache lookup. GetReflectedTypeInfo then resolves each pair through
 * GetReflectedTypeNoLock and caches the result. A type with no companion is cached with a null
 * type and instance, so both public lookups return null for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.UI
{
	/// <summary>
	/// Provides dynamic reflection for ASP.NET controls.
	/// </summary>
	internal sealed class ControlReflection
	{
		private const string ReflectionAssemblyName = "SelleZo.Sequence.Web.UI.Reflection, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		private static Assembly reflectionAssembly;
		/// <summary>
		/// Keyed by a KeyValuePair of type and inherit flag; created in EnsureInitialized, so it
		/// stays null until the first lookup.
		/// </summary>
		private static Hashtable reflectedTypeCache;
		private static object lockObj;
		private static bool initialized;

		static ControlReflection()
		{
			lockObj = new object();
		}

		internal static object GetReflectedObject( object obj )
		{
			return GetReflectedObject( obj, false );
		}

		internal static object GetReflectedObject( object obj, bool inherit )
		{
			if (obj == null)
			{
				return null;
			}

			// Null when no companion type was found for the object's type.
			return GetReflectedTypeInfo( obj.GetType(), inherit ).Instance;
		}

		internal static Type GetReflectedType( Type type )
		{
			return GetReflectedType( type, false );
		}

		internal static Type GetReflectedType( Type type, bool inherit )
		{
			if (type == null)
			{
				return null;
			}

			return GetReflectedTypeInfo( type, inherit ).Type;
		}

		/// <summary>
		/// The cache is read without the lock first and read again under the lock, so each type is
		/// resolved and instantiated once. The key is the type together with the inherit flag, so
		/// each combination is stored separately.
		/// </summary>
		private static ReflectedTypeInfo GetReflectedTypeInfo( Type type, bool inherit )
		{
			EnsureInitialized();
			object key = new KeyValuePair<Type, bool>( type, inherit );
			ReflectedTypeInfo info = (ReflectedTypeInfo)reflectedTypeCache[key];
			if (info == null)
			{
				lock (lockObj)
				{
					info = (ReflectedTypeInfo)reflectedTypeCache[key];
					if (info == null)
					{
						info = new ReflectedTypeInfo( GetReflectedTypeNoLock( type, inherit ) );
						reflectedTypeCache[key] = info;
					}
				}
			}

			return info;
		}

		private static Type GetReflectedTypeNoLock( Type objType, bool inherit )
		{
			// With inherit, the candidates from TypeUtil.GetSelfAndBaseClasses are tried in order
			// and the first match wins; otherwise only the given type is tried.
			IEnumerable<Type> types = inherit ? TypeUtil.GetSelfAndBaseClasses( objType ) : new[] { objType };
			foreach ( Type type in types )
			{
				Version version = type.Assembly.GetName().Version;

				// The versioned name is tried first: a type Grid in namespace N from an assembly
				// with version 4.0 is looked up as N.V4_0.Reflection.Grid, then as
				// N.Reflection.Grid.
				Type ret = reflectionAssembly.GetType( type.Namespace + ".V" + version.Major + "_" + version.Minor + ".Reflection." + type.Name );
				if (ret != null)
				{
					return ret;
				}

				ret = reflectionAssembly.GetType( type.Namespace + ".Reflection." + type.Name );
				if (ret != null)
				{
					return ret;
				}
			}

			return null;
		}

		private static void EnsureInitialized()
		{
			if (!initialized)
			{
				lock (lockObj)
				{
					if (!initialized)
					{
						// If the load throws, initialized stays false and the next call tries
						// again.
						reflectionAssembly = Assembly.Load( ReflectionAssemblyName );
						reflectedTypeCache = new Hashtable();
						initialized = true;
					}
				}
			}
		}

		private class ReflectedTypeInfo
		{
			private Type type;
			private object instance;

			internal ReflectedTypeInfo( Type type )
			{
				this.type = type;
				// Activator.CreateInstance needs a public parameterless constructor on the
				// companion type.
				this.instance = ( type == null ) ? null : Activator.CreateInstance( type );
			}

			internal Type Type
			{
				get { return this.type; }
			}

			internal object Instance
			{
				get { return this.instance; }
			}
		}
	}
}
