/*
 * Maps a type to a counterpart type in a separately loaded assembly. It caches the found type
 * together with one instance made by Activator.CreateInstance, keyed by the type plus the inherit
 * flag. The assembly and the cache are created lazily under a lock on the first lookup. Null input
 * returns null. A miss is cached as an entry with null Type and Instance, so it is not searched
 * again.
 */
using System;
using System.Reflection;
using System.Collections;
using SelleZo.Sequence.Forms.Design.Utility;

namespace SelleZo.Sequence.Forms.Design
{
    internal static class FormReflection
    {
        /// <summary>
        /// Strong name passed to Assembly.Load on the first lookup rather than in the static
        /// constructor, so a load failure is raised by that call.
        /// </summary>
        private const string ReflectionAssemblyName = "SelleZo.Sequence.Forms.Design.Reflection, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        private static Assembly reflectionAssembly;
        private static object lockObj;
        private static Hashtable reflectedTypeCache;
        /// <summary>
        /// Set only after both the assembly and the cache are assigned, inside the lock.
        /// </summary>
        private static bool initialized;

        static FormReflection()
        {
            lockObj = new object();
        }

        internal static object GetReflectedObject(object obj)
        {
            return GetReflectedObject(obj, false);
        }

        internal static object GetReflectedObject(object obj, bool inherit)
        {
            // The instance is shared: every call for the same type and inherit flag returns the
            // same object.
            if (obj == null) return null;
            else return GetReflectedTypeInfo(obj.GetType(), inherit).Instance;
        }

        internal static Type GetReflectedType(Type type)
        {
            return GetReflectedType(type, false);
        }

        internal static Type GetReflectedType(Type type, bool inherit)
        {
            if (type == null) return null;
            else return GetReflectedTypeInfo(type, inherit).Type;
        }

        private static ReflectedTypeInfo GetReflectedTypeInfo(Type type, bool inherit)
        {
            EnsureInitialized();
            // The cache key is the type together with the inherit value, so each is looked up
            // separately.
            object key = Tuple.Create(type, inherit);
            // First read is outside the lock; on a miss it is repeated inside the lock so only one
            // thread builds and stores the entry.
            ReflectedTypeInfo tinfo = (ReflectedTypeInfo)reflectedTypeCache[key];

            if (tinfo == null)
            {
                lock (lockObj)
                {
                    tinfo = (ReflectedTypeInfo)reflectedTypeCache[key];

                    if (tinfo == null)
                    {
                        // Stored even when no counterpart exists, so later calls return the cached
                        // nulls without searching.
                        tinfo = new ReflectedTypeInfo(GetReflectedTypeNoLock(type, inherit));
                        reflectedTypeCache[key] = tinfo;
                    }
                }
            }

            return tinfo;
        }

        private class ReflectedTypeInfo
        {
            private Type type;
            private object instance;

            internal ReflectedTypeInfo(Type type)
            {
                this.type = type;
                // Needs a parameterless constructor on the counterpart; the instance is created
                // once, when the entry is cached.
                instance = (type == null) ? null : Activator.CreateInstance(type);
            }

            internal Type Type
            {
                get { return type; }
            }

            internal object Instance
            {
                get { return instance; }
            }
        }

        private static Type GetReflectedTypeNoLock(Type objType, bool inherit)
        {
            // With inherit, the type and its base classes are tried in the sequence TypeUtil
            // returns; the first match wins.
            var types = inherit ? TypeUtil.GetSelfAndBaseClasses(objType) : new[] { objType };

            foreach (Type type in types)
            {
                Version version = type.Assembly.GetName().Version;
                // Example: type A.B.Widget in an assembly of version 2.1 looks for
                // A.B.V2_1.Reflection.Widget, then A.B.Reflection.Widget.
                Type reflectedType = reflectionAssembly.GetType(type.Namespace + ".V" + version.Major + "_" + version.Minor + ".Reflection." + type.Name);

                if (reflectedType != null) return reflectedType;

                reflectedType = reflectionAssembly.GetType(type.Namespace + ".Reflection." + type.Name);

                if (reflectedType != null) return reflectedType;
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
                        // If this throws, initialized stays false and the next lookup tries the
                        // load again.
                        reflectionAssembly = Assembly.Load(ReflectionAssemblyName);
                        reflectedTypeCache = new Hashtable();
                        initialized = true;
                    }
                }
            }
        }
    }
}
