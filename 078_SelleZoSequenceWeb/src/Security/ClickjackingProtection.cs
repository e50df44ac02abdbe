/*
 * Keeps a process-wide map from virtual page paths to tests over request parameter names, and
 * IsWhitelisted uses it to decide whether a page request is on the whitelist. Path keys ignore
 * case. The map is built lazily on first access from an XML configuration file, and the two TryAdd
 * methods can add to it at run time. Entries are never replaced or removed, so the first
 * registration for a path wins. Each test is built by CheckParameters and passes only when every
 * required parameter name is present, and IsWhitelisted needs both the path key and a passing
 * test.
 */
namespace SelleZo.Sequence.Web.Security
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Web;
    using System.Web.Hosting;
    using System.Web.UI;
    using System.Xml.Linq;
    using SelleZo.Sequence.Diagnostics;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Manages the whitelisting pages which should be protected against clickjacking.
    /// </summary>
    public class ClickjackingProtection
    {
        /// <summary>
        /// Clickjacking protection configuration file relative path.
        /// </summary>
        private static readonly string clickjackingProtectionConfigration = "Configuration/ClickjackingProtection.config";

        /// <summary>
        /// Whitelist pages factory.
        /// </summary>
        private static readonly Lazy<ConcurrentDictionary<string, UrlParameterMatcher>> WhitelistedFramesFactory =
            new Lazy<ConcurrentDictionary<string, UrlParameterMatcher>>(() => InitializeWhitelist());

        /// <summary>
        /// Gets the instance of the whitelist.
        /// </summary>
        /// <value>
        /// The whitelist.
        /// </value>
        private static ConcurrentDictionary<string, UrlParameterMatcher> Whitelist
        {
            get
            {
                // Lazy with default settings runs InitializeWhitelist only once, even if several
                // threads reach this at the same time, so the configuration file is read a single
                // time per application domain and every caller gets the same dictionary.
                return WhitelistedFramesFactory.Value;
            }
        }

        /// <summary>
        /// Validates whether the parameters passed by path and parameters pattern matching is on the whitelist to be protected against clickjaking.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>True if it is on the whitelist, false if not.</returns>
        public static bool IsWhitelisted(string url, string[] parameters)
        {
            // A path that is not registered returns false without calling any test; because keys
            // ignore case, "~/Pages/Edit.aspx" is also found as "~/PAGES/edit.aspx".
            return Whitelist.ContainsKey(url) && Whitelist[url](parameters);
        }

        /// <summary>
        /// Tries to add the provided page relative path to the whitelist, with the specified parameter names.
        /// </summary>
        /// <param name="virtualAbolutePath">The virtual absolute path.</param>
        /// <param name="parameters">The parameters.</param>
        public static void TryAddPathToWhitelist(string virtualAbolutePath, params string[] parameters)
        {
            // A malformed path throws here, while TryAddFullPathToWhitelist silently ignores one.
            GuardVirtualUrl(virtualAbolutePath);
            // If the path is already present, the new parameter list is dropped and the existing
            // test is kept.
            if (!IsPageOnWhitelist(virtualAbolutePath))
            {
                // TryAdd also leaves an existing entry in place if another thread added the same
                // path after the check above.
                Whitelist.TryAdd(virtualAbolutePath, CheckParameters(parameters));
            }
        }

        /// <summary>
        /// Tries to add the provided virtua path with query, to the whitelist with specified parameter names.
        /// </summary>
        /// <param name="virtualPathWithQuery">The virtual path with query.</param>
        /// <param name="additionalParameters">The additional parameters.</param>
        public static void TryAddFullPathToWhitelist(string virtualPathWithQuery, params string[] additionalParameters)
        {
            Url verifiedUrl;
            // Invalid paths and paths already on the whitelist are both ignored without error; the
            // query's keys plus additionalParameters become the required names.
            if (TryGetUrl(virtualPathWithQuery, out verifiedUrl, additionalParameters) && !IsPageOnWhitelist(verifiedUrl.Path))
            {
                TryAddToWhitelist(verifiedUrl.Path, verifiedUrl.Parameters);
            }
        }

        /// <summary>
        /// Determines whether the page is on the whitelist.
        /// </summary>
        /// <param name="virtualAbsolutePath">The virtual absolute path.</param>
        /// <returns><value>True</value> if it is on the whitelist, <value>false</value> if not.</returns>
        public static bool IsPageOnWhitelist(string virtualAbsolutePath)
        {
            return Whitelist.ContainsKey(virtualAbsolutePath);
        }

        /// <summary>
        /// Initializes the clickjacking protection page adapter.
        /// </summary>
        /// <remarks>
        /// If the configuration could not be read, exception is logged and no pages are considered as whitelisted.
        /// </remarks>
        private static ConcurrentDictionary<string, UrlParameterMatcher> InitializeWhitelist()
        {
            // OrdinalIgnoreCase applies to the entries read from configuration and to every later
            // addition and lookup.
            var result = new ConcurrentDictionary<string, UrlParameterMatcher>(StringComparer.OrdinalIgnoreCase);

            try
            {
                // The file must have a configuration root with a Whitelist element; each child
                // carries a Path attribute and zero or more Parameter children with a Key
                // attribute. Paths read here are not checked by ValidateVirtualUrl.
                var configDocument = XDocument.Load(HostingEnvironment.MapPath("~/" + clickjackingProtectionConfigration));
                var parameterNodes = configDocument.Element("configuration").Element("Whitelist").Elements();
                foreach (var item in parameterNodes)
                {
                    // An entry with no Parameter children gives an empty key array, so its test
                    // accepts any parameter list.
                    var parameterKeys = item.Elements("Parameter").Attributes("Key").Select(m => m.Value).ToArray();
                    // A missing Path attribute, root or Whitelist element throws and jumps to the
                    // catch, which stops loading; entries added before that point stay. For a
                    // duplicate path, the first entry is kept.
                    result.TryAdd(item.Attribute("Path").Value, CheckParameters(parameterKeys));
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a missing or malformed file leaves an empty or
                // partial whitelist instead of failing the caller.
                DiagnosticUtility.EventLog.LogError("ClickjackingProtectionPageAdapter", ex);
            }

            return result;
        }

        /// <summary>
        /// Creates parameters check function based on the provided parameters.
        /// </summary>
        /// <param name="parameters">The parameters to check.</param>
        /// <returns>Parameter syntax checking function.</returns>
        private static UrlParameterMatcher CheckParameters(params string[] parameters)
        {
            // Starting test: with no required names, every parameter list passes.
            UrlParameterMatcher result = p => true;

            foreach (var parameter in parameters)
            {
                var previous = result;
                // Each step wraps the previous test, so the result requires all the names.
                // Example: for "id" and "mode", ["ID","mode","x"] passes, while ["id"] fails at
                // the "mode" check. Each foreach iteration captures its own parameter variable, so
                // the closures do not all see the last name.
                result = p => previous(p) && p.Contains(parameter, StringComparer.OrdinalIgnoreCase);
            }

            return result;
        }

        /// <summary>
        /// Tries to add the provided verified url to the whitelist collection.
        /// </summary>
        /// <param name="virtualAbolutePath">The virtual absolute path.</param>
        /// <param name="parameters">The parameters.</param>
        private static void TryAddToWhitelist(string virtualAbolutePath, params string[] parameters)
        {
            Whitelist.TryAdd(virtualAbolutePath, CheckParameters(parameters));
        }

        /// <summary>
        /// Tries to parse the provided url into previously validated Url struct.
        /// </summary>
        /// <param name="virtualPathUrl">The virtual path URL.</param>
        /// <param name="verifiedUrl">The verified URL.</param>
        /// <param name="additionalParameters">The additional parameters.</param>
        /// <returns><c>True</c> if successful, <c>false</c> if not.</returns>
        private static bool TryGetUrl(string virtualPathUrl, out Url verifiedUrl, params string[] additionalParameters)
        {
            var parameterCollection = new NameValueCollection();
            // The path is the text before the first '?', and only the text between the first and
            // second '?' is parsed as the query.
            var parts = virtualPathUrl.Split('?');
            var virtualPath = parts[0];
            // Only the path is validated, so a query string does not affect the ".aspx" suffix
            // check.
            if (!ValidateVirtualUrl(virtualPath))
            {
                verifiedUrl = default(Url);
                return false;
            }

            // if there is query string, add all the keys to the collection.
            if (parts.Count() > 1)
            {
                // Only the keys are used later; AllKeys drops the values.
                parameterCollection.Add(HttpUtility.ParseQueryString(parts[1]));
            }

            // if there are some provided additional parameter keys add them too.
            // collection will contain all the key names (without values)
            if (additionalParameters != null)
            {
                foreach (var item in additionalParameters)
                {
                    // Adding a name that is already in the collection adds no new key, so AllKeys
                    // lists each name once.
                    parameterCollection.Add(item, string.Empty);
                }
            }

            // Example: "~/Pages/Edit.aspx?id=5&mode=view" with the additional name "token" gives
            // Path "~/Pages/Edit.aspx" and Parameters id, mode, token.
            verifiedUrl = new Url()
            {
                Path = virtualPath,
                Parameters = parameterCollection.AllKeys
            };

            return true;
        }

        /// <summary>
        /// Checks if the provided virtal path is valid. It should start with "~/" and end with ".aspx".
        /// </summary>
        /// <param name="path">The path to validate.</param>
        /// <returns></returns>
        private static bool ValidateVirtualUrl(string path)
        {
            // A null path throws from StartsWith. Example: "~/Admin/Users.aspx" passes, while
            // "/Admin/Users.aspx" and "~/Admin/Users.ashx" fail.
            if (!path.StartsWith("~/") || !path.EndsWith(".aspx", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Throws argument exception if the provvided path is not a valid virtual url path.
        /// </summary>
        /// <param name="path">The path to validate.</param>
        private static void GuardVirtualUrl(string path)
        {
            if (!ValidateVirtualUrl(path))
            {
                throw Utility.ThrowUtil.ArgumentException("The virtual path is not in a valid format.", "path");
            }
        }

        /// <summary>
        /// Test over a request's parameter names; it returns true when all required names are
        /// present.
        /// </summary>
        private delegate bool UrlParameterMatcher(string[] parameters);

        /// <summary>
        /// Carries a validated path and its collected parameter names from TryGetUrl to
        /// TryAddToWhitelist.
        /// </summary>
        private struct Url
        {
            internal string Path { get;  set; }

            internal string[] Parameters { get; set; }
        }
    }
}
