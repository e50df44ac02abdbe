/*
 * Adds ASP.NET-specific services to the shared client command services. The constructor maps an
 * XML qualified name to OpenViewDialogCommand so that name can be resolved to the type. It also
 * registers an IUrlResolver that turns relative URLs into client URLs for the current request.
 */
namespace SelleZo.Sequence.Client.Web.UI.Commands
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Xml;
    using SelleZo.Sequence.Client.UI.Commands;
    using SelleZo.Sequence.UI.Commands;

    sealed class AspClientCommandManagerCommonServices : ClientCommandManagerCommonServices
    {
        internal AspClientCommandManagerCommonServices(IServiceProvider parentProvider)
            : base(parentProvider)
        {
            MappingTable.RegisterMapping(new XmlQualifiedName("OpenViewDialogCommand", "http://schemas.sellezo.com/sequence/2013/01/ui/commands/we"), typeof(OpenViewDialogCommand));

            AddService(typeof(IUrlResolver), new UrlResolver());
        }

        class UrlResolver : IUrlResolver
        {
            #region IUrlResolver Members

            public string ResolveUrl(string relativeUrl)
            {
                HttpContext context = HttpContext.Current;

                if (context != null)
                {
                    // A Page handler implements IUrlResolutionService, so URLs resolve relative to
                    // the page being executed.
                    IUrlResolutionService urlResolutionService = context.Handler as IUrlResolutionService;
                    if (urlResolutionService != null)
                    {
                        return urlResolutionService.ResolveClientUrl(relativeUrl);
                    }
                }

                // Without such a handler, only app-relative paths are rewritten: under an
                // application at "/app", "~/x.aspx" becomes "/app/x.aspx", while "x.aspx" is
                // returned unchanged.
                if (!VirtualPathUtility.IsAppRelative(relativeUrl))
                {
                    return relativeUrl;
                }

                return VirtualPathUtility.ToAbsolute(relativeUrl);
            }

            #endregion
        }
    }
}
