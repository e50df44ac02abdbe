/*
 * Indexes code snippets stored as XML files under a site folder and serves them grouped by
 * language to the code editor. Each instance maps its virtual path to a physical folder once, in
 * its constructor. It reads an optional languages.config into language metadata, then walks the
 * folder tree and parses every snippet file into per-language dictionaries keyed by snippet Id.
 * After that it only answers lookups. A static, name-keyed registry holds the shared instances,
 * and the static constructor fills it. SnippetsHttpHandler finds a service there by name and uses
 * its Timestamp to version URLs and cache entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Xml;
using System.Xml.Linq;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.CodeEditor
{
    public sealed class SnippetListService : ISnippetListService
    {
        /// <summary>
        /// Registry shared across all requests, with case-insensitive names; writes take
        /// snippetListServiceCacheLockObject.
        /// </summary>
        private static Dictionary<string, ISnippetListService> snippetListServiceCache;
        private static object snippetListServiceCacheLockObject;

        static SnippetListService()
        {
            snippetListServiceCache = new Dictionary<string, ISnippetListService>(StringComparer.OrdinalIgnoreCase);
            snippetListServiceCacheLockObject = new Object();

            // These run when the type is first used, so each folder is scanned once per
            // application domain, and edits made later are not picked up.
            RegisterSnippetListService("Sequence.AspMarkupFormSnippets", new SnippetListService("~/Shared Resources/Components/Forms/Snippets"));
            RegisterSnippetListService("Sequence.AspMarkupFormSnippets.V8", new SnippetListService("~/Shared Resources/Components/Forms/SnippetsV8"));
        }

        /// <summary>
        /// Language name to snippet dictionary; the "html" and "javascript" entries point at the
        /// same instances as the two fields below, so AddSnippet and GetSnippetList can go through
        /// either.
        /// </summary>
        private Dictionary<string, Dictionary<string, SnippetInfo>> snippetsCache = new Dictionary<string, Dictionary<string, SnippetInfo>>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, SnippetInfo> htmlSnippets = new Dictionary<string, SnippetInfo>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, SnippetInfo> javascriptSnippets = new Dictionary<string, SnippetInfo>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, SnippetLanguageInfo> languages = new Dictionary<string, SnippetLanguageInfo>(StringComparer.OrdinalIgnoreCase);

        private string virtualPath;
        /// <summary>
        /// Latest LastWriteTimeUtc among snippet files that loaded without throwing; stays
        /// DateTime.MinValue when the folder is missing or has none.
        /// </summary>
        private DateTime timestamp;

        public SnippetListService(String virtualPath)
        {
            this.virtualPath = virtualPath;
            snippetsCache["html"] = htmlSnippets;
            snippetsCache["javascript"] = javascriptSnippets;

            String path = HostingEnvironment.MapPath(virtualPath);
            DirectoryInfo directoryInfo = new DirectoryInfo(path);
            // A missing folder gives a service with empty lists and no language metadata.
            if (directoryInfo.Exists)
            {
                InitLanguages(path);
                EnumerateDirectory(directoryInfo);
            }
        }

        private void InitLanguages(String path)
        {
            var fileName = Path.Combine(path, "languages.config");

            if (File.Exists(fileName))
            {
                // Language elements without a Name are skipped; a repeated Name replaces the
                // earlier entry, compared case-insensitively.
                using (var reader = XmlReaderUtil.CreateSafeXmlReader(fileName))
                {
                    var document = XDocument.Load(reader);
                    XNamespace ns = "http://schemas.sellezo.com/sequence/2014/10/codeeditor/snippets/languages";

                    foreach (XElement languageElement in document.Root.Elements(ns + "Language"))
                    {
                        var name = (string)languageElement.Element(ns + "Name");
                        if (!String.IsNullOrEmpty(name))
                        {
                            var language = new SnippetLanguageInfo(name);
                            language.DisplayName = (string)languageElement.Element(ns + "DisplayName");
                            language.CodeEditorMode = (string)languageElement.Element(ns + "CodeEditorMode");
                            languages[name] = language;
                        }
                    }
                }
            }
        }

        public String VirtualPath
        {
            get { return virtualPath; }
        }

        public DateTime Timestamp
        {
            get
            {
                return timestamp;
            }
        }

        #region ISnippetListService

        /// <summary>
        /// The first registration for a name wins and later ones are ignored, so replacing a
        /// service needs UnregisterSnippetListService first.
        /// </summary>
        public static void RegisterSnippetListService(String name, ISnippetListService service)
        {
            lock (snippetListServiceCacheLockObject)
            {
                if (!snippetListServiceCache.ContainsKey(name))
                {
                    snippetListServiceCache[name] = service;
                }
            }
        }

        public static void UnregisterSnippetListService(String name)
        {
            lock (snippetListServiceCacheLockObject)
            {
                snippetListServiceCache.Remove(name);
            }
        }

        public static ISnippetListService GetSnippetListService(String name)
        {
            ISnippetListService service;
            // Returns null when the name is not registered.
            snippetListServiceCache.TryGetValue(name, out service);
            return service;
        }

        /// <summary>
        /// An unknown language gets a fresh info carrying only its name, so callers still receive
        /// an object rather than null.
        /// </summary>
        public SnippetLanguageInfo GetLanguageInfo(String language)
        {
            SnippetLanguageInfo info;
            if (!languages.TryGetValue(language, out info))
            {
                info = new SnippetLanguageInfo(language);
            }
            return info;
        }

        /// <summary>
        /// Html and xml share one list, so "XML" returns htmlSnippets. The dictionaries returned
        /// are the live internal ones.
        /// </summary>
        public IDictionary<String, SnippetInfo> GetSnippetList(String language)
        {
            if (String.Compare(language, "html", StringComparison.OrdinalIgnoreCase) == 0
                || String.Compare(language, "xml", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return htmlSnippets;
            }
            if (String.Compare(language, "javascript", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return javascriptSnippets;
            }
            Dictionary<String, SnippetInfo> res;
            if (snippetsCache.TryGetValue(language, out res))
            {
                return res;
            }
            // An unknown language gets a new empty dictionary that is not stored.
            return new Dictionary<String, SnippetInfo>();
        }

        #endregion

        public static String GetSnippetListHttpHandlerUrl(String name, String language)
        {
            return SnippetsHttpHandler.GetSnippetListHttpHandlerUrl(name, language);
        }

        public static String GetSelectSnippetUrl(String name)
        {
            // The name is appended to the "n" query parameter exactly as passed.
            return VirtualPathUtility.ToAbsolute("~/Web/UI/CodeEditor/SelectSnippetWizard.aspx") + "?n=" + name;
        }

        /// <summary>
        /// Recurses depth-first through the tree, taking only .sqsnippet and .snippet files, with
        /// the extension compared case-insensitively.
        /// </summary>
        private void EnumerateDirectory(DirectoryInfo directoryInfo)
        {
            foreach (FileInfo fileInfo in directoryInfo.GetFiles())
            {
                var extension = fileInfo.Extension;
                if (String.Compare(extension, ".sqsnippet", StringComparison.OrdinalIgnoreCase) == 0
                    || String.Compare(extension, ".snippet", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // An exception from one file skips only the rest of that file. Snippets it
                    // added before the throw stay, but its write time is not counted in timestamp.
                    try
                    {
                        AddSnippet(fileInfo);
                        if (fileInfo.LastWriteTimeUtc > timestamp)
                        {
                            timestamp = fileInfo.LastWriteTimeUtc;
                        }
                    }
                    catch
                    {
                        // ignore snippet files in wrong format, cannot load or parse
                    }
                }
            }
            foreach (DirectoryInfo subDirInfo in directoryInfo.GetDirectories())
            {
                // Subfolders whose name starts with '_' are excluded, along with everything
                // beneath them.
                if (subDirInfo.Name[0] != '_')
                {
                    EnumerateDirectory(subDirInfo);
                }
            }
        }

        /// <summary>
        /// Chooses a reader by the root element's namespace. A file with another namespace or root
        /// name adds nothing, yet still advances timestamp because it does not throw.
        /// </summary>
        private void AddSnippet(FileInfo fileInfo)
        {
            XDocument document = null;
            using (var reader = XmlReaderUtil.CreateSafeXmlReader(fileInfo.OpenRead()))
            {
                document = XDocument.Load(reader);
            }
            if (document.Root.Name.NamespaceName == "http://schemas.sellezo.com/sequence/2014/10/codeeditor/snippets")
            {
                XNamespace ns = document.Root.Name.NamespaceName;
                XElement rootElement = document.Root;
                if (rootElement.Name.LocalName == "CodeSnippet")
                {
                    AddSnippet(ReadSnippet(rootElement, ns), fileInfo.FullName);
                }
                else if (rootElement.Name.LocalName == "CodeSnippets")
                {
                    // A CodeSnippets root may hold several snippets, and each one becomes a
                    // separate entry.
                    foreach (XElement snippetElement in rootElement.Elements(ns + "CodeSnippet"))
                    {
                        AddSnippet(ReadSnippet(snippetElement, ns), fileInfo.FullName);
                    }
                }
            }
            else if (document.Root.Name.NamespaceName == "http://schemas.microsoft.com/VisualStudio/2005/CodeSnippet" 
                || document.Root.Name.NamespaceName == "http://schemas.microsoft.com/VisualStudio/2008/CodeSnippet")
            {
                XNamespace ns = document.Root.Name.NamespaceName;
                XElement rootElement = document.Root;
                if (rootElement.Name.LocalName == "CodeSnippet")
                {
                    AddSnippet(ReadSnippetVs(rootElement, ns), fileInfo.FullName);
                }
                else if (rootElement.Name.LocalName == "CodeSnippets")
                {
                    foreach (XElement snippetElement in rootElement.Elements(ns + "CodeSnippet"))
                    {
                        AddSnippet(ReadSnippetVs(snippetElement, ns), fileInfo.FullName);
                    }
                }
            }
        }

        /// <summary>
        /// Text fields are trimmed, but Code is kept verbatim so its indentation survives.
        /// </summary>
        private SnippetInfo ReadSnippet(XElement snippetElement, XNamespace ns)
        {
            var snippet = new SnippetInfo()
                               {
                                   Language = StripWhiteSpace((string)snippetElement.Element(ns + "Language")),
                                   Title = StripWhiteSpace((string)snippetElement.Element(ns + "Title")),
                                   Shortcut = StripWhiteSpace((string)snippetElement.Element(ns + "Shortcut")),
                                   Description = StripWhiteSpace((string)snippetElement.Element(ns + "Description")),
                                   Author = StripWhiteSpace((string)snippetElement.Element(ns + "Author")),
                                   Code = (string)snippetElement.Element(ns + "Code")
                               };
            var browsable = (string)snippetElement.Element(ns + "Browsable");
            // A missing Browsable element means true. XmlConvert accepts "true", "false", "1" and
            // "0", and any other value throws, which skips the file.
            snippet.Browsable = browsable == null ? true : XmlConvert.ToBoolean(browsable);

            return snippet;
        }

        private SnippetInfo ReadSnippetVs(XElement snippetElement, XNamespace ns)
        {
            // Header is required here. Without it the next line throws and EnumerateDirectory
            // drops the file. Browsable is fixed to true.
            var snippet = new SnippetInfo();
            var headerElement = snippetElement.Element(ns + "Header");
            snippet.Title = StripWhiteSpace((string)headerElement.Element(ns + "Title"));
            snippet.Shortcut = StripWhiteSpace((string)headerElement.Element(ns + "Shortcut"));
            snippet.Description = StripWhiteSpace((string)headerElement.Element(ns + "Description"));
            snippet.Author = StripWhiteSpace((string)headerElement.Element(ns + "Author"));
            snippet.Browsable = true;

            // Without a Code element, Language and Code stay null, and AddSnippet then discards
            // the snippet.
            var codeElement = snippetElement.Element(ns + "Snippet").Element(ns + "Code");

            if (codeElement != null)
            {
                // The Language attribute is read directly, so a Code element without it throws.
                snippet.Language = codeElement.Attribute("Language").Value;
                snippet.Code = codeElement.Value;
            }

            return snippet;
        }

        /// <summary>
        /// Snippets with no Language or no Code are discarded.
        /// </summary>
        private void AddSnippet(SnippetInfo snippet, String source)
        {
            if (snippet == null
                || String.IsNullOrEmpty(snippet.Language)
                || String.IsNullOrEmpty(snippet.Code))
            {
                return;
            }
            // A snippet without a Shortcut gets an Id derived from Title plus Code, so identical
            // title and code from two files collapse into one entry.
            if (String.IsNullOrEmpty(snippet.Shortcut))
            {
                snippet.SetIdInternal(GuidUtil.StringToGuid(snippet.Title + snippet.Code).ToString());
            }
            snippet.Source = source;
            var language = snippet.Language;
            if (String.Compare(language, "html", StringComparison.OrdinalIgnoreCase) == 0
                || String.Compare(language, "xml", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Snippets are stored by Id, so a later file with the same Id replaces the earlier
                // one.
                htmlSnippets[snippet.Id] = snippet;
            }
            else if (String.Compare(language, "javascript", StringComparison.OrdinalIgnoreCase) == 0)
            {
                javascriptSnippets[snippet.Id] = snippet;
            }
            else
            {
                Dictionary<String, SnippetInfo> languageSnippets;
                if (!snippetsCache.TryGetValue(language, out languageSnippets))
                {
                    // Other languages get their own case-insensitive dictionary on first use,
                    // which GetSnippetList then finds through snippetsCache.
                    languageSnippets = new Dictionary<String, SnippetInfo>(StringComparer.OrdinalIgnoreCase);
                    snippetsCache[language] = languageSnippets;
                }
                languageSnippets[snippet.Id] = snippet;
            }
        }

        private static string StripWhiteSpace(string s)
        {
            // Null passes through unchanged, keeping "element absent" distinct from empty text.
            if (s != null) s = s.Trim();
            return s;
        }
    }
}
