/*
 * Holds the single runtime that serves form files through a virtual path provider rooted at the
 * application's virtual path plus "SequenceForms". The constructor records itself in a static
 * field and throws if a runtime already exists; Initialize then creates the provider and registers
 * it with the hosting environment. The static RootPath and VirtualPathProvider read through that
 * field and return null while no runtime has been constructed.
 */
namespace SelleZo.Sequence.Forms.Web
{
    using Hosting;
    using System.IO;
    using System.Security.Cryptography;
    using System.Reflection;
    using System.Web;
    using System.Web.Compilation;
    using System.Web.Configuration;
    using System.Web.Hosting;
    using System.Web.UI;
    using System.Web.Util;
    using System.Xml;
    using SelleZo.Sequence.Web.Hosting;
    using Utility;


    public sealed class AspFormsRuntime
    {
        static AspFormsRuntime current;

        FormVirtualPathProvider virtualPathProvider;

        internal AspFormsRuntime()
        {
            if (current != null)
                throw ThrowUtil.OnlyOneAspFormRuntimeObjectCanBeCreated();

            current = this;
        }

        public static string RootPath
        {
            get
            {
                if (current != null)
                    return current.virtualPathProvider.RootDirectory.VirtualPath;
                
                return null;
            }
        }

        public static FormVirtualPathProvider VirtualPathProvider
        {
            get
            {
                if (current != null)
                    return current.virtualPathProvider;

                return null;
            }
        }

        internal void Initialize()
        {
            virtualPathProvider = new FormVirtualPathProvider(
                VirtualPathUtilityEx.Combine(HostingEnvironment.ApplicationVirtualPath, "SequenceForms", true)
            );

            // On a precompiled site, registration goes through the non-public
            // RegisterVirtualPathProviderInternal method found by reflection; if that method is
            // not found, the provider stays unregistered and Initialize returns silently.
            if (IsPrecompiledWebApplication())
            {
                MethodInfo method = typeof(HostingEnvironment).GetMethod(
                    "RegisterVirtualPathProviderInternal",
                    BindingFlags.NonPublic | BindingFlags.Static
                );

                if (method == null)
                    return;

                method.Invoke(null, new object[] { virtualPathProvider });
            }
            else
            {
                HostingEnvironment.RegisterVirtualPathProvider(virtualPathProvider);
            }
        }

        /// <summary>
        /// Counts the site as precompiled only when PrecompiledApp.config exists in the application
        /// root, loads as XML and has a root element named precompiledApp; a missing file, a load
        /// error or any other root name returns false.
        /// </summary>
        static bool IsPrecompiledWebApplication()
        {
            string precomp = Path.Combine(HttpRuntime.AppDomainAppPath, "PrecompiledApp.config");
            if (!File.Exists(precomp))
                return false;

            XmlDocument xmlDocument = new XmlDocument();
            try
            {
                xmlDocument.Load(precomp);
            }
            catch
            {
                return false;
            }
            XmlNode documentElement = xmlDocument.DocumentElement;
            if (documentElement == null ||
                documentElement.Name != "precompiledApp")
            {
                return false;
            }

            return true;
        }
    }
}
