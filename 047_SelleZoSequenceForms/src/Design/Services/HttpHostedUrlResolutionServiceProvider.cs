/*
 * Hands designers the single shared HttpHostedUrlResolutionService. The designer host argument is
 * ignored, so every host gets the same resolver instance.
 */
using System.ComponentModel.Design;

namespace SelleZo.Sequence.Forms.Design.Services
{
    internal class HttpHostedUrlResolutionServiceProvider : IUrlResolutionServiceProvider
    {
        private static HttpHostedUrlResolutionServiceProvider instance = new HttpHostedUrlResolutionServiceProvider();

        private HttpHostedUrlResolutionServiceProvider()
        {
        }

        internal static HttpHostedUrlResolutionServiceProvider Instance
        {
            get { return instance; }
        }

        #region 'IUrlResolutionServiceProvider' Members

        System.Web.UI.IUrlResolutionService IUrlResolutionServiceProvider.CreateUrlResolutionService(IDesignerHost designerHost)
        {
            return HttpHostedUrlResolutionService.Instance;
        }

        #endregion
    }
}
