/*
 * Resolves assemblies and types for the designer through a single cache shared by every instance.
 * The interface members forward to private helpers, and the helpers forward to the static
 * TypeCache. Assembly path lookup and type discovery throw not-supported. TypeCache loads
 * assemblies by name and keeps only successful loads. It resolves a type through Type.GetType when
 * the name carries an assembly part after a comma; otherwise it searches the assemblies already
 * cached. Lookups read the hashtables without a lock, and the lock on the cache object is taken
 * only to load and store, with a second check once it is held.
 */
namespace SelleZo.Sequence.Forms.Design.Services
{
    using System;
    using System.Collections;
    using System.ComponentModel.Design;
    using System.Reflection;
    using SelleZo.Sequence.Forms.Design.Utility;

    internal sealed class TypeResolutionService : ITypeResolutionService, ITypeDiscoveryService
    {
        /// <summary>
        /// Static, so assemblies and types cached through one service instance are visible to all
        /// of them.
        /// </summary>
        private static TypeCache typeCache;

        static TypeResolutionService()
        {
            typeCache = new TypeCache();
        }

        internal TypeResolutionService()
        {
        }

        #region ITypeResolutionService members
        Assembly ITypeResolutionService.GetAssembly(AssemblyName name, bool throwOnError)
        {
            return GetAssembly(name, throwOnError);
        }

        Assembly ITypeResolutionService.GetAssembly(AssemblyName name)
        {
            // The one-argument overload never throws on a failed load; it returns null instead.
            return GetAssembly(name, false);
        }

        string ITypeResolutionService.GetPathOfAssembly(AssemblyName name)
        {
            throw ThrowUtil.NotSupported(MethodBase.GetCurrentMethod());
        }

        void ITypeResolutionService.ReferenceAssembly(AssemblyName name)
        {
            // Referencing only loads and caches the assembly. A failed load is ignored here
            // because throwOnError is false.
            typeCache.ReferenceAssembly(name);
        }

        Type ITypeResolutionService.GetType(string name)
        {
            return GetType(name, false, false);
        }

        Type ITypeResolutionService.GetType(string name, bool throwOnError)
        {
            return GetType(name, throwOnError, false);
        }

        Type ITypeResolutionService.GetType(string name, bool throwOnError, bool ignoreCase)
        {
            return GetType(name, throwOnError, ignoreCase);
        }
        #endregion

        #region ITypeDiscoveryService members
        ICollection ITypeDiscoveryService.GetTypes(Type baseType, bool excludeGlobalTypes)
        {
            throw ThrowUtil.NotSupported(MethodBase.GetCurrentMethod());
        }
        #endregion

        #region Private members
        private Assembly GetAssembly(AssemblyName name, bool throwOnError)
        {
            return typeCache.GetAssembly(name, throwOnError);
        }

        private Type GetType(string typeName, bool throwOnError, bool ignoreCase)
        {
            return typeCache.GetType(typeName, throwOnError, ignoreCase);
        }
        #endregion

        private class TypeCache
        {
            private Hashtable cachedAssemblies;
            private Hashtable cachedTypes;
            /// <summary>
            /// Both type tables are filled together by AddType. This table's case-insensitive
            /// comparer lets an ignoreCase lookup hit the cache with any casing.
            /// </summary>
            private Hashtable cachedTypesIgnoreCase;

            internal TypeCache()
            {
                this.cachedAssemblies = new Hashtable();
                this.cachedTypes = new Hashtable();
                this.cachedTypesIgnoreCase = new Hashtable(StringComparer.OrdinalIgnoreCase);
            }

            internal void ReferenceAssembly(AssemblyName name)
            {
                this.GetAssembly(name, false);
            }

            internal Assembly GetAssembly(AssemblyName name, bool throwOnError)
            {
                Assembly assembly = null;
                // Checked once without the lock for a cheap hit, and again inside it so two
                // threads do not both load and store the same name.
                if (!this.cachedAssemblies.ContainsKey(name))
                {
                    lock (this)
                    {
                        if (!this.cachedAssemblies.ContainsKey(name))
                        {
                            try
                            {
                                assembly = Assembly.Load(name);
                            }
                            catch (Exception ex)
                            {
                                if (throwOnError)
                                {
                                    throw ex;
                                }
                            }

                            // Failed loads are not cached, so the next request for the same name
                            // tries Assembly.Load again.
                            if (assembly != null)
                            {
                                // 054621 Hashtable supports one and only one writer
                                // although some allow many readers.
                                this.cachedAssemblies[name] = assembly;
                            }
                        }
                    }
                }
                else
                {
                    assembly = (Assembly)this.cachedAssemblies[name];
                }

                return assembly;
            }

            internal Type GetType(string typeName, bool throwOnError, bool ignoreCase)
            {
                // A null or empty name returns null even when throwOnError is set.
                if (string.IsNullOrEmpty(typeName))
                {
                    return null;
                }

                // 054621 Hashtable supports one and only one writer
                // although some allow many readers.
                Type type = GetTypeFromCache(typeName, ignoreCase);

                if (type == null)
                {
                    lock (this)
                    {
                        type = GetTypeFromCache(typeName, ignoreCase);

                        if (type == null)
                        {
                            string assemblyName = null;

                            if (typeName != null)
                            {
                                // For "Ns.Widget, WidgetLib" the text after the first comma,
                                // "WidgetLib", becomes the assembly name. With no comma,
                                // assemblyName stays null and the cached assemblies are searched
                                // instead.
                                int length = typeName.IndexOf(',');
                                if (length < 0)
                                {
                                    string typeNamespace = typeName.Trim();
                                }
                                else
                                {
                                    string partialTypename = typeName.Substring(0, length).Trim();
                                    assemblyName = typeName.Substring(length + 1).Trim();
                                }
                            }

                            // Only assemblies previously loaded through GetAssembly or
                            // ReferenceAssembly are searched, in hashtable order, and the first
                            // assembly that has the type wins. If none has it, type stays null and
                            // null is returned even when throwOnError is set.
                            if (assemblyName == null)
                            {
                                try
                                {
                                    // 054621 we need to iterate through all the loaded assemblies since the assemblies are not
                                    // refreshed after behaviors refresh. Some of the assemblies may have been replaced. This would ensure
                                    // that any assembly added / removed by the behavior is picked up.
                                    foreach (Assembly asm in (IEnumerable)this.cachedAssemblies.Values)
                                    {
                                        try
                                        {
                                            type = asm.GetType(typeName, false, ignoreCase);
                                            if (type != null)
                                            {
                                                break;
                                            }
                                        }
                                        // It is fine if one of these types is not found in an assembly
                                        catch (TypeLoadException)
                                        {
                                        }
                                        catch (System.IO.FileNotFoundException)
                                        {
                                        }
                                        catch (System.IO.FileLoadException)
                                        {
                                        }
                                        catch (BadImageFormatException)
                                        {
                                        }
                                        catch
                                        {
                                            // Any exception other than the four load-related ones
                                            // leaves the loop and reaches the outer handler.
                                            throw;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // With throwOnError the failure is wrapped in a
                                    // TypeLoadException naming the type. Otherwise it is swallowed
                                    // and null is returned.
                                    if (throwOnError)
                                    {
                                        throw new TypeLoadException(string.Format("The type '{0}' cannot be loaded.", typeName), ex);
                                    }
                                }
                            }
                            else
                            {
                                // Assembly-qualified names go straight to Type.GetType, which
                                // loads the named assembly itself, so that assembly is not added
                                // to cachedAssemblies.
                                type = System.Type.GetType(typeName, throwOnError, ignoreCase);
                            }

                            if (type != null)
                            {
                                // The type is cached under its FullName and AssemblyQualifiedName,
                                // not under the string that was asked for. A request for
                                // "Ns.Widget, WidgetLib" is stored under the full qualified name
                                // with version, culture and key, so the same short request misses
                                // the cache and resolves again.
                                AddType(type);
                            }
                        }
                    }
                }
                return type;
            }

            private Type GetTypeFromCache(string typeName, bool ignoreCase)
            {
                Type type = null;

                if (ignoreCase)
                {
                    // Case-insensitive requests use their own table.
                    type = this.cachedTypesIgnoreCase[typeName] as Type;
                }
                else
                {
                    type = this.cachedTypes[typeName] as Type;
                }

                return type;
            }

            private void AddType(Type type)
            {
                this.AddType(type.FullName, type);
                this.AddType(type.AssemblyQualifiedName, type);
            }

            private void AddType(string typeName, Type type)
            {
                this.cachedTypes[typeName] = type;
                this.cachedTypesIgnoreCase[typeName] = type;
            }
        }
    }
}
