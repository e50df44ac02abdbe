using System;
using System.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// The web project the design surface belongs to: its folder, from the design host's web
    /// application service, else from the Visual Studio automation model (the active project's
    /// FullPath); null when neither is at hand.
    /// </summary>
    internal static class EnvDTEUtils
    {
        public static string GetCurrentProjectPath(IServiceProvider provider)
        {
            if (provider == null)
            {
                return null;
            }
            IWebApplication application = provider.GetService(typeof(IWebApplication)) as IWebApplication;
            if (application != null && application.RootProjectItem != null && !string.IsNullOrEmpty(application.RootProjectItem.PhysicalPath))
            {
                return application.RootProjectItem.PhysicalPath;
            }
            EnvDTE.DTE dte = provider.GetService(typeof(EnvDTE.DTE)) as EnvDTE.DTE;
            Array projects = dte != null ? dte.ActiveSolutionProjects as Array : null;
            if (projects == null || projects.Length == 0)
            {
                return null;
            }
            EnvDTE.Project project = projects.GetValue(0) as EnvDTE.Project;
            if (project == null || project.Properties == null)
            {
                return null;
            }
            return project.Properties.Item("FullPath").Value as string;
        }
    }
}
