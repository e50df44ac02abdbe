/*
 * Maps file names to HTTP content types and decides whether a file type is accepted, using an XML
 * file of allowed and restricted extensions. A single lazily built instance reads the file named
 * by MimeTypesConfigurationSection, resolving relative paths against the application base. When
 * reloading is configured, a static FileSystemWatcher drops that instance on each write, so the
 * next static call rereads the file. Every public static member first obtains Instance and works
 * on the two extension tables, whose keys have no leading dot and compare without regard to case.
 * When allowed types exist, the allowed table takes precedence over the restricted one.
 */
namespace SelleZo.Sequence.Net {
    using SelleZo.Sequence.Configuration;
    using SelleZo.Sequence.Utility;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.XPath;

    /// <summary>
    /// Provides mime types functionality.
    /// </summary>
    public sealed class MimeTypes {

        /// <summary>
        /// Represents a mime type.
        /// Mime types are used for HTTP requests.
        /// </summary>
        public sealed class MimeType {
            private readonly string fileExtension;
            private readonly string contentType;

            /// <summary>
            /// Instances are built only from the loaded tables, one per extension and content type
            /// pair.
            /// </summary>
            internal MimeType(string fileExtension, string contentType) {
                this.fileExtension = fileExtension;
                this.contentType = contentType;
            }

            /// <summary>
            /// Gets the file extension value.
            /// Ex: found for application/msword mime type.
            /// </summary>
            public string FileExtension {
                get { return this.fileExtension; }
            }

            /// <summary>
            /// Gets the content type value.
            /// Ex: application/msword.
            /// </summary>
            public string ContentType {
                get { return this.contentType; }
            }
        }

        private static readonly string ns = "http://galvirix.com/sequence/2008/03/mimetypes";
        private static readonly string defaultFileLocation = @"./Configuration/MimeTypes.config";
        private static readonly string defaultContentType = @"application/octet-stream";
        /// <summary>
        /// Extension to content type for the allowedTypes entries, compared case-insensitively
        /// under the current culture. A later duplicate extension in the file overwrites an earlier
        /// one.
        /// </summary>
        private Dictionary<string, string> allowed = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
        /// <summary>
        /// Same for restrictedTypes; an extension may appear in both tables.
        /// </summary>
        private Dictionary<string, string> restricted = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
        /// <summary>
        /// Built on first use under lockObject and reset to null by OnFileChanged, which forces a
        /// reload.
        /// </summary>
        private static MimeTypes instance;
        private static object lockObject = new object();
        private string fileLocation;
        /// <summary>
        /// Static, so SetWatcher repoints the existing watcher instead of creating another.
        /// </summary>
        private static FileSystemWatcher watcher;

        private MimeTypes() { }

        private MimeTypes(string fileLocation, bool reloadOnChanges) {
            // A null or empty configured location falls back to the default relative path. A
            // relative path is resolved against the application base: with a base of C:\app\ the
            // default gives C:\app\Configuration\MimeTypes.config.
            this.fileLocation = (String.IsNullOrEmpty(fileLocation)) ? defaultFileLocation : fileLocation;
            if (!Path.IsPathRooted(this.fileLocation)) {
                string applicationDir = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
                this.fileLocation = new Uri(new Uri(applicationDir), this.fileLocation).LocalPath;
            }

            // The file is loaded before the watcher starts. A load error propagates out of the
            // constructor and leaves instance null, so the next call tries again.
            this.LoadMimeTypes();

            if (reloadOnChanges) {
                SetWatcher(this.fileLocation);
            }
        }

        internal static MimeTypes Instance {
            get {
                // Double-checked, so only one thread builds the instance. Callers already holding
                // an old instance keep using it after a reload resets the field.
                if (instance == null) {
                    lock (lockObject) {
                        if (instance == null) {
                            var section = MimeTypesConfigurationSection.Current;
                            instance = new MimeTypes(section.FileLocation, section.ReloadOnChanges);
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Based on the file name, returns the content type from configuration file.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <returns>Content type.</returns>
        public static string GetContentType(string fileName) {
            Guard.ArgumentNotNull("fileName", fileName);

            string contentType;
            MimeTypes instance = MimeTypes.Instance;
            string fileExtension = GetFileExtension(fileName);
            // Lookup order is allowed, then restricted, then application/octet-stream. Example:
            // "report.PDF" gives the extension "PDF", which matches a "pdf" entry because
            // comparison ignores case.
            if (!instance.allowed.TryGetValue(fileExtension, out contentType)) {
                if (!instance.restricted.TryGetValue(fileExtension, out contentType)) {
                    contentType = defaultContentType;
                }
            }

            return contentType;
        }

        /// <summary>
        /// Returns the list of mime types from configuration.
        /// </summary>
        /// <returns>Collection of mime types.</returns>
        public static IEnumerable GetMimeTypes() {
            var foo = MimeTypes.Instance;
            HashSet<MimeType> mimeTypes = new HashSet<MimeType>();
            // New MimeType objects are created on every call from the current tables.
            mimeTypes.UnionWith(instance.allowed.Select(p => new MimeType(p.Key, p.Value)));
            mimeTypes.UnionWith(instance.restricted.Select(p => new MimeType(p.Key, p.Value)));

            return mimeTypes;
        }

        /// <summary>
        /// Checks whether the specified file is allowed.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <returns>True - if allowed. False - if not allowed.</returns>
        public static bool IsAllowed(string fileName) {
            Guard.ArgumentNotNull("fileName", fileName);

            bool isAllowed = true;
            MimeTypes instance = MimeTypes.Instance;
            string fileExtension = GetFileExtension(fileName);
            // With both tables empty, every file is allowed. With allowed non-empty, only listed
            // extensions pass and restricted is ignored; with allowed empty, anything not in
            // restricted passes. Example: allowed {pdf} and restricted {exe} give "a.pdf" true,
            // "a.exe" false and "a.txt" false.
            if (instance.allowed.Count > 0 || instance.restricted.Count > 0) {
                //data exist - validating
                isAllowed = false;
                //Priority #1: allowed types
                if (instance.allowed.Count > 0 && instance.allowed.ContainsKey(fileExtension)) {
                    isAllowed = true;
                }
                //Priority #2: restricted types
                if (instance.allowed.Count == 0 && !instance.restricted.ContainsKey(fileExtension)) {
                    isAllowed = true;
                }
            }

            return isAllowed;
        }

        /// <summary>
        /// Returns the allowed file extensions from configuration.
        /// If there are no values in configuration they all will return empty string.
        /// </summary>
        /// <returns>String array containing all file extensions from configuration.</returns>
        public static string[] GetAllowedExtensions() {
            // Extensions come back as stored, without the dot; an empty allowed table gives an
            // empty array.
            return MimeTypes.Instance.allowed.Keys.ToArray<string>();
        }

        /// <summary>
        /// Returns the allowed file extensions from configuration and preceeds each extension with a dot.
        /// If there are no values in configuration they all will return empty string.
        /// </summary>
        /// <returns>String array containing all file extensions from configuration.</returns>
        public static string[] GetAllowedExtensionsWithDot() {
            var instance = MimeTypes.Instance;
            string[] dotExtensions = new string[instance.allowed.Keys.Count];
            int i = 0;
            foreach (string item in instance.allowed.Keys) {
                // Example: the key "pdf" becomes ".pdf", in the dictionary's key order.
                dotExtensions[i++] = "." + item;
            }

            return dotExtensions;
        }

        private static string GetFileExtension(string fileName) {
            // Path.GetExtension keeps the dot and returns an empty string when there is no
            // extension. So "readme" maps to the empty key and "a.tar.gz" to "gz".
            string extension = Path.GetExtension(fileName);
            if (extension.StartsWith(".")) {
                extension = extension.Substring(1);
            }

            return extension;
        }

        private void LoadMimeTypes() {
            if (!String.IsNullOrEmpty(this.fileLocation)) {
                try {
                    // The using block closes the reader once the XPathDocument has read the whole
                    // file.
                    using (var reader = XmlReaderUtil.CreateSafeXmlReader(this.fileLocation)) {
                        XPathDocument document = new XPathDocument(reader);
                        XPathNavigator navigator = document.CreateNavigator();
                        XmlNamespaceManager nsManager = new XmlNamespaceManager(navigator.NameTable);
                        // Elements must be in the namespace held by ns, bound to the sq prefix.
                        // Elements in any other namespace are not matched and leave the tables
                        // empty.
                        nsManager.AddNamespace("sq", ns);

                        //~/mimeTypes/allowedTypes/add
                        XPathNodeIterator nodes = navigator.Select("/sq:mimeTypes/sq:allowedTypes/sq:add", nsManager);
                        while (nodes.MoveNext()) {
                            // A missing attribute reads as an empty string, so an add element
                            // without extension registers the empty key.
                            string fileExtension = nodes.Current.GetAttribute("extension", String.Empty);
                            string contentType = nodes.Current.GetAttribute("contentType", String.Empty);
                            this.allowed[fileExtension] = contentType;
                        }

                        //~/mimeTypes/restrictedTypes/add
                        nodes = navigator.Select("/sq:mimeTypes/sq:restrictedTypes/sq:add", nsManager);
                        while (nodes.MoveNext()) {
                            string fileExtension = nodes.Current.GetAttribute("extension", String.Empty);
                            string contentType = nodes.Current.GetAttribute("contentType", String.Empty);
                            this.restricted[fileExtension] = contentType;
                        }
                    }
                }
                catch {
                    throw;
                }
            }
        }

        private static void SetWatcher(string fileLocation) {
            Uri fileUri = new Uri(fileLocation);
            // Only file URIs get a watcher; other locations are loaded once and never reloaded.
            if (fileUri.Scheme == "file") {
                string directory = Path.GetDirectoryName(fileLocation);
                string fileName = Path.GetFileName(fileLocation);
                if (watcher != null) {
                    // An existing watcher is pointed at the new directory and file name, which are
                    // compared without regard to case.
                    if (String.Compare(watcher.Path, directory, true, CultureInfo.InvariantCulture) != 0) {
                        watcher.Path = directory;
                    }
                    if (String.Compare(watcher.Filter, fileName, true, CultureInfo.InvariantCulture) != 0) {
                        watcher.Filter = fileName;
                    }
                }
                else {
                    watcher = new FileSystemWatcher(directory, fileName);
                    watcher.EnableRaisingEvents = true;
                    // Only last-write changes raise Changed.
                    watcher.NotifyFilter = NotifyFilters.LastWrite;
                    watcher.Changed += OnFileChanged;
                }
            }
        }

        private static void OnFileChanged(object sender, FileSystemEventArgs e) {
            lock (lockObject) {
                // The next Instance read rebuilds from the file; several events for one save just
                // clear the field again.
                instance = null;
            }
        }
    }
}
