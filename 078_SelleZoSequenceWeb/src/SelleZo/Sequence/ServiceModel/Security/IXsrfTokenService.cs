/*
 * A WCF contract whose GetXsrfToken operation answers HTTP GET with a JSON-formatted string.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace SelleZo.Sequence.ServiceModel.Security
{
    [ServiceContract]
    public interface IXsrfTokenService
    {
        [OperationContract, WebGet(ResponseFormat = WebMessageFormat.Json)]
        string GetXsrfToken();
    }
}
