/*
 * Opens a mapped web configuration for a form's virtual path. "/" is mapped to the physical folder
 * of the control templates path taken from IFormDesignerEnvironmentSettings, and the form's path
 * is mapped to the physical folder that contains the form. Both are mapped as application
 * directories that use web.config, and WebConfigurationManager then opens the configuration for
 * that path under the current site name.
 */
namespace SelleZo.Sequence.Forms.Design.Services
{
    using System;
    using System.Configuration;
    using System.Web;
    using System.Web.Configuration;
    using System.Web.Hosting;

    internal sealed class WebConfigurationProvider
    {
        private IServiceProvider serviceProvider;

        internal WebConfigurationProvider(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        internal Configuration OpenWebConfiguration(string virtualPath, bool isReadOnly)
        {
            // The settings service must be available from the provider, because its result is used
            // on the next line without a null check.
            IFormDesignerEnvironmentSettings fdes = (IFormDesignerEnvironmentSettings)serviceProvider.GetService(typeof(IFormDesignerEnvironmentSettings));
            string rootsite = HostingEnvironment.MapPath(fdes.ControlTemplatesVirtualPath);

            WebConfigurationFileMap fileMap = new WebConfigurationFileMap();

            // add root directory
            VirtualDirectoryMapping rootMapping = new VirtualDirectoryMapping(rootsite, true, "web.config");
            // The root mapping makes the control templates folder's web.config the base of the
            // configuration hierarchy.
            fileMap.VirtualDirectories.Add("/", rootMapping);

            // ensure we have absolute path
            string vp = VirtualPathUtility.IsAppRelative(virtualPath) ? VirtualPathUtility.ToAbsolute(virtualPath) : virtualPath;

            // get folder where we can find form
            string wd = HostingEnvironment.MapPath(VirtualPathUtility.GetDirectory(vp));
            // For "/forms/a.aspx", GetDirectory gives "/forms/", and MapPath turns that into the
            // physical folder holding the form.
            VirtualDirectoryMapping formFolderMapping = new VirtualDirectoryMapping(wd, true, "web.config");
            fileMap.VirtualDirectories.Add(vp, formFolderMapping);

            // Reads the configuration at the path as the caller passed it, which may still be
            // app-relative, while the mapping above is keyed by the absolute form of that path.
            return WebConfigurationManager.OpenMappedWebConfiguration(fileMap, virtualPath, HostingEnvironment.SiteName);
        }
    }
}
