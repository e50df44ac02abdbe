using System;
using System.ComponentModel;
using System.IO;
using System.Web.UI.Design;
using System.Xml;

namespace SelleZo.Rad.Web.Design.WebConfig
{
    /// <summary>
    /// The web.config of the web application a designed control is on, found through the design
    /// host's <see cref="IWebApplication"/> service: loaded as an XmlDocument (a new
    /// &lt;configuration/&gt; when the application has none yet) and saved back to its file.
    /// </summary>
    internal class WebConfigFile
    {
        private readonly string path;

        private WebConfigFile(string path)
        {
            this.path = path;
        }

        /// <summary>The application's web.config, or null when the component is not on a web application.</summary>
        public static WebConfigFile Find(IComponent component)
        {
            if (component == null || component.Site == null)
            {
                return null;
            }
            IWebApplication application = (IWebApplication)component.Site.GetService(typeof(IWebApplication));
            if (application == null)
            {
                return null;
            }
            IProjectItem item = application.GetProjectItemFromUrl("~/web.config");
            if (item != null && !string.IsNullOrEmpty(item.PhysicalPath))
            {
                return new WebConfigFile(item.PhysicalPath);
            }
            if (application.RootProjectItem == null || string.IsNullOrEmpty(application.RootProjectItem.PhysicalPath))
            {
                return null;
            }
            return new WebConfigFile(Path.Combine(application.RootProjectItem.PhysicalPath, "web.config"));
        }

        public XmlDocument Load()
        {
            XmlDocument document = new XmlDocument();
            if (File.Exists(path))
            {
                document.Load(path);
            }
            else
            {
                document.LoadXml("<configuration/>");
            }
            return document;
        }

        public void Save(XmlDocument document)
        {
            document.Save(path);
        }
    }
}
