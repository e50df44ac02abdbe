/*
 * Supplies ResourceManager instances that read .resx files from a configured directory instead of
 * compiled resources. The provider resolves the directory and optional sub-path and returns a
 * ResXResourceManager. It builds the global manager once and, when an external global name is
 * configured, wraps it in MixedResXResourceManager so the external files are consulted first.
 * ResXResourceManager replaces the base class's per-culture cache, maps each culture to a .resx
 * file and walks parent cultures when a file is missing. It loads sets through types obtained by
 * name from System.Windows.Forms and can also write a TEMPLATE .resx file from a table of values.
 */
namespace SelleZo.Sequence.Resources {
    using System;
    using SelleZo.Sequence.Configuration;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Provides an implementation of the <see cref="IResourceManagerProvider"/> able to resolve
    /// <see cref="ResXResourceManager"/>.
    /// </summary>
    sealed class ResXResourceManagerProvider : IResourceManagerProvider {

        /// <summary>
        /// Built on the first call to GetGlobalResourceManager and kept for the life of the
        /// provider; later configuration changes are not picked up.
        /// </summary>
        private System.Resources.ResourceManager globalResourceManager;

        public ResXResourceManagerProvider() { }

        /// <summary>
        /// Returns the global <see cref="ResXResourceManager"/>.
        /// </summary>
        /// <returns>Global <see cref="ResXResourceManager"/>.</returns>
        public System.Resources.ResourceManager GetGlobalResourceManager() {
            // Double-checked under lock(this), so concurrent first calls build a single manager.
            if (globalResourceManager == null) {
                lock (this) {
                    if (globalResourceManager == null) {
                        ResourcesConfigurationSection config = ResourcesConfigurationSection.Current;

                        System.Resources.ResourceManager manager = GetResourceManager(
                            config.GlobalResourceName,
                            config.ResXFilesLocation,
                            config.GlobalResourcePath
                        );

                        System.Resources.ResourceManager externalManager = null;
                        // Both managers share ResXFilesLocation and GlobalResourcePath; only the
                        // base name differs.
                        if (!String.IsNullOrEmpty(config.ExternalGlobalResourceName)) {
                            externalManager = GetResourceManager(
                                config.ExternalGlobalResourceName,
                                config.ResXFilesLocation,
                                config.GlobalResourcePath
                            );

                            // The external manager goes in second place, which
                            // MixedResXResourceManager queries first.
                            globalResourceManager = new MixedResXResourceManager(manager, externalManager);
                        }
                        else {
                            globalResourceManager = manager;
                        }
                    }
                }
            }

            return globalResourceManager;
        }

        /// <summary>
        /// Returns a <see cref="ResXResourceManager"/> for specified <paramref name="baseName"/>.
        /// </summary>
        /// <param name="baseName">Resource base name.</param>
        /// <param name="virtualPath">Virtual path to resource location.</param>
        /// <returns>Instance of a <see cref="ResXResourceManager"/> for specified base name.</returns>
        public System.Resources.ResourceManager GetResourceManager(string baseName, string virtualPath) {
            // The public overload always takes the directory from configuration and appends the
            // virtual path below it.
            return GetResourceManager(
                baseName,
                ResourcesConfigurationSection.Current.ResXFilesLocation,
                virtualPath
            );
        }

        private System.Resources.ResourceManager GetResourceManager(string baseName, string resourceDir, string virtualPath) {
            // A null or empty base name or directory is rejected before any path work.
            Guard.ArgumentNotNullOrEmpty("baseName", baseName);
            Guard.ArgumentNotNullOrEmpty("resourceDir", resourceDir);

            // A relative directory is resolved against the application base. LocalPath yields
            // a file system path, with escaped characters such as spaces decoded.
            if (!System.IO.Path.IsPathRooted(resourceDir)) {
                resourceDir = new Uri(
                    new Uri(AppDomain.CurrentDomain.SetupInformation.ApplicationBase),
                    resourceDir
                ).LocalPath;
            }

            // Path.Combine returns virtualPath alone when it is rooted, so a rooted virtual path
            // replaces the directory.
            if (!String.IsNullOrEmpty(virtualPath)) {
                resourceDir = System.IO.Path.Combine(resourceDir, virtualPath);
            }

            // Each call creates a new manager with its own empty cache; callers that want reuse
            // must keep it.
            return new ResXResourceManager(baseName, resourceDir);
        }
    }

    /// <summary>
    /// Two-level lookup: for each name the second manager answers first, and the first is used when
    /// the second returns null or is absent. Only GetString and GetObject are layered.
    /// </summary>
    sealed class MixedResXResourceManager : System.Resources.ResourceManager {

        private System.Resources.ResourceManager resourceManager1;
        private System.Resources.ResourceManager resourceManager2;

        internal MixedResXResourceManager(
            System.Resources.ResourceManager resourceManager1,
            System.Resources.ResourceManager resourceManager2
        ) {
            this.resourceManager1 = resourceManager1;
            this.resourceManager2 = resourceManager2;
        }

        public override string BaseName {
            get {
                // Name and set type come from the first manager only.
                return resourceManager1.BaseName;
            }
        }

        public override Type ResourceSetType {
            get {
                return resourceManager1.ResourceSetType;
            }
        }

        public override string GetString(string name) {
            string result = null;
            // Example: a name found in both managers gives the second's value, a name found only
            // in the first gives the first's, and a name found in neither gives null.
            if (resourceManager2 != null) {
                result = resourceManager2.GetString(name);
            }
            if (result == null) {
                result = resourceManager1.GetString(name);
            }

            return result;
        }

        public override string GetString(string name, System.Globalization.CultureInfo culture) {
            string result = null;
            if (resourceManager2 != null) {
                result = resourceManager2.GetString(name, culture);
            }
            if (result == null) {
                result = resourceManager1.GetString(name, culture);
            }

            return result;
        }

        public override object GetObject(string name) {
            object result = null;
            if (resourceManager2 != null) {
                result = resourceManager2.GetObject(name);
            }
            if (result == null) {
                result = resourceManager1.GetObject(name);
            }

            return result;
        }

        public override object GetObject(string name, System.Globalization.CultureInfo culture) {
            object result = null;
            if (resourceManager2 != null) {
                result = resourceManager2.GetObject(name, culture);
            }
            if (result == null) {
                result = resourceManager1.GetObject(name, culture);
            }

            return result;
        }

        public override System.Resources.ResourceSet GetResourceSet(
            System.Globalization.CultureInfo culture,
            Boolean createIfNotExists,
            Boolean tryParents
        ) {
            // Callers must use GetString or GetObject; asking for a whole set throws.
            throw ThrowUtil.NotSupportedException();
        }
    }

    sealed class ResXResourceManager : System.Resources.ResourceManager {

        /// <summary>
        /// The types are resolved by name during type initialization. Sets and writers are then
        /// created only through the compiled delegates below.
        /// </summary>
        private static readonly Type resXResourceSetType;
        private static readonly Type resXResourceWriterSetType;
        private static readonly System.Func<string, System.Resources.ResourceSet> resourceSetCreator;
        private static readonly System.Func<string, System.Resources.IResourceWriter> resourceWriterCreator;

        static ResXResourceManager() {
            // Type.GetType returns null when the type can't be found, and the GetConstructor calls
            // below would then throw, so the class fails to initialize.
            resXResourceSetType = Type.GetType("System.Resources.ResXResourceSet, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
            resXResourceWriterSetType = Type.GetType("System.Resources.ResXResourceWriter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");

            System.Linq.Expressions.ParameterExpression filenameParameter = System.Linq.Expressions.Expression.Parameter(typeof(string), "file");

            // Compiles file => (ResourceSet)new ResXResourceSet(file), which calls the string
            // constructor without reflecting on each call.
            resourceSetCreator = System.Linq.Expressions.Expression.Lambda<Func<string, System.Resources.ResourceSet>>(
                System.Linq.Expressions.Expression.Convert(
                    System.Linq.Expressions.Expression.New(
                        resXResourceSetType.GetConstructor(new [] { typeof(string) }),
                        filenameParameter
                    ),
                    typeof(System.Resources.ResourceSet)
                ),
                filenameParameter
            ).Compile();

            // Same pattern for the ResXResourceWriter string constructor, used by
            // GenerateTemplate.
            resourceWriterCreator = System.Linq.Expressions.Expression.Lambda<Func<string, System.Resources.IResourceWriter>>(
                System.Linq.Expressions.Expression.Convert(
                    System.Linq.Expressions.Expression.New(
                        resXResourceWriterSetType.GetConstructor(new[] { typeof(string) }),
                        filenameParameter
                    ),
                    typeof(System.Resources.IResourceWriter)
                ),
                filenameParameter
            ).Compile();
        }

        private string baseName;
        private string resourceDir;

        public ResXResourceManager(string baseName, string resourceDir)
            : base() {
            this.baseName = baseName;
            this.resourceDir = resourceDir;
            // Replaces the base class's private _resourceSets field with an empty per-culture
            // dictionary. InternalGetResourceSet and AddResourceSet use this object both as cache
            // and as lock. If the field is missing, the reflection call throws and construction
            // fails.
            typeof(System.Resources.ResourceManager).GetField("_resourceSets", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.SetField)
                .SetValue(this, new System.Collections.Generic.Dictionary<string, System.Resources.ResourceSet>());
            // base.GetResourceFileName builds file names from BaseNameField.
            base.BaseNameField = baseName;

        }

        public override string BaseName {
            get {
                return baseName;
            }
        }

        public override Type ResourceSetType {
            get {
                return resXResourceSetType;
            }
        }

        protected override System.Resources.ResourceSet InternalGetResourceSet(
            System.Globalization.CultureInfo culture,
            Boolean createIfNotExists,
            Boolean tryParents
        ) {
            // Check params validity
            if (culture == null) {
                throw new ArgumentNullException("culture");
            }

            // Reads back the dictionary installed by the constructor.
            System.Collections.Generic.Dictionary<string, System.Resources.ResourceSet> localResourceSets = (System.Collections.Generic.Dictionary<string, System.Resources.ResourceSet>)typeof(System.Resources.ResourceManager).GetField("_resourceSets", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetField)
                .GetValue(this);
            System.Resources.ResourceSet rs = null;
            // This lookup runs under the lock that AddResourceSet takes.
            lock (localResourceSets) {
                // A culture already resolved, directly or through a parent, returns its stored set
                // without touching the disk.
                if (localResourceSets.ContainsKey(culture.Name)) {
                    rs = localResourceSets[culture.Name];
                }
            }
            if (rs != null) {
                return rs;
            }

            string resourceFileName = GetResourceFileName(culture);
            // A missing file with tryParents walks up Parent to the invariant culture, where an
            // EmptyResourceSet ends the walk if that file is missing too. Example: with only
            // Strings.resx present, fr-FR and fr miss, so the invariant set is loaded, cached
            // under "" and then stored under fr and fr-FR. Without tryParents a missing file
            // returns null and nothing is cached.
            if (!IsResourceFileExists(resourceFileName)) {
                if (tryParents) {
                    if (culture.Equals(System.Globalization.CultureInfo.InvariantCulture)) {
                        rs = new EmptyResourceSet();
                    }
                    else {
                        rs = InternalGetResourceSet(culture.Parent, createIfNotExists, tryParents);
                    }

                    if (rs != null) {
                        // Caching under the requested name lets later lookups of this culture skip
                        // the walk.
                        AddResourceSet(localResourceSets, culture.Name, ref rs);
                    }
                }
            }
            else {
                rs = CreateResourceSet(resourceFileName);
                if (rs != null) {
                    // AddResourceSet may swap rs for a set another thread cached first.
                    AddResourceSet(localResourceSets, culture.Name, ref rs);
                }
            }

            return rs;
        }

        /// <summary>
        /// Example: base name Strings and culture de give Strings.de.resources, rewritten to
        /// Strings.de.resx and joined to resourceDir; the invariant culture gives Strings.resx.
        /// </summary>
        protected override string GetResourceFileName(System.Globalization.CultureInfo culture) {
            string resourceFileName = base.GetResourceFileName(culture);
            if (String.Compare(System.IO.Path.GetExtension(resourceFileName), ".resources", true) == 0) {
                // Cutting "resources" keeps the dot, so only the extension changes.
                resourceFileName = resourceFileName.Substring(0, resourceFileName.Length - "resources".Length) + "resx";
            }

            return System.IO.Path.Combine(resourceDir, resourceFileName);
        }

        /// <summary>
        /// Every key in data must be a string or the cast throws; values are written as they are.
        /// Generate writes the file and the using block disposes the writer.
        /// </summary>
        internal void GenerateTemplate(System.Collections.Hashtable data) {
            string templateFilename = GetTemplateFileName();
            using (System.Resources.IResourceWriter writer = resourceWriterCreator(templateFilename)) {
                System.Collections.IDictionaryEnumerator enumerator = data.GetEnumerator();
                while (enumerator.MoveNext()) {
                    writer.AddResource((string)enumerator.Key, enumerator.Value);
                }

                writer.Generate();
            }
        }

        private Boolean IsResourceFileExists(string resourceFileName) {
            return System.IO.File.Exists(resourceFileName);
        }

        private System.Resources.ResourceSet CreateResourceSet(string file) {
            return resourceSetCreator(file);
        }

        private string GetTemplateFileName() {
            string templateFilename = GetResourceFileName(System.Globalization.CultureInfo.InvariantCulture);
            // Dropping the last four characters removes "resx" but keeps the dot, so
            // C:\res\Strings.resx becomes C:\res\Strings.TEMPLATE.resx.
            templateFilename = templateFilename.Substring(0, templateFilename.Length - 4) + "TEMPLATE.resx";
            string templateDir = System.IO.Path.GetDirectoryName(templateFilename);
            // The directory is created if absent so the writer can create the file.
            if (!System.IO.Directory.Exists(templateDir)) {
                System.IO.Directory.CreateDirectory(templateDir);
            }

            return templateFilename;
        }

        /// <summary>
        /// Settles races between threads loading the same culture: the first set stored under a
        /// name wins.
        /// </summary>
        private static void AddResourceSet(
            System.Collections.Generic.Dictionary<string, System.Resources.ResourceSet> localResourceSets,
            string cultureName,
            ref System.Resources.ResourceSet rs
        ) {
            lock (localResourceSets) {
                System.Resources.ResourceSet objA;
                // When another set is already cached under this name, the new one is disposed
                // unless it is cached under some other name. The caller's reference is then
                // replaced by the cached set, so every caller ends up with the same object.
                if (!localResourceSets.TryGetValue(cultureName, out objA)) {
                    localResourceSets.Add(cultureName, rs);
                }
                else if (!object.ReferenceEquals(objA, rs)) {
                    if (!localResourceSets.ContainsValue(rs)) {
                        rs.Dispose();
                    }
                    rs = objA;
                }
            }
        }

        /// <summary>
        /// Set with an empty table and nothing to read, used when no file exists up to the
        /// invariant culture; lookups in it find no names.
        /// </summary>
        private class EmptyResourceSet : System.Resources.ResourceSet {
            internal EmptyResourceSet()
                : base() {
                this.Table = new System.Collections.Hashtable();
            }

            protected override void ReadResources() { }
        }
    }
}
