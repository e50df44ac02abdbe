/*
 * WCF service contract for utility calls made from a web client. Every operation answers in JSON.
 * Reads use GET. GetStrings and SetUserCulture use POST with WrappedRequest, so the JSON body is
 * an object whose property names match the parameters (keys, culture). The calls cover the
 * signed-in user's info, localized strings, the culture list and the user's own culture, and
 * member lookups for owned groups, an OU manager's users, and a group's roles and employees.
 */
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using SelleZo.Sequence.Flowtime.Services.Localization;

namespace SelleZo.Sequence.Flowtime.Services
{
    [ServiceContract]
    public interface IUtilityService
    {
        /// <summary>
        /// Bare body style, because the operation takes no parameters to wrap.
        /// </summary>
        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json, Method = "GET")]
        AuthenticatedUserInfo GetAuthenticatedUserInfo();

        [OperationContract]
        [WebInvoke(Method = "GET", BodyStyle = WebMessageBodyStyle.WrappedRequest, ResponseFormat = WebMessageFormat.Json)]
        string GetString(string key);

        /// <summary>
        /// Batch form of GetString: one POST returns every requested key in a single RsCollection.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, ResponseFormat = WebMessageFormat.Json)]
        RsCollection GetStrings(string[] keys);

        [OperationContract]
        [WebInvoke(Method = "GET", BodyStyle = WebMessageBodyStyle.WrappedRequest, ResponseFormat = WebMessageFormat.Json)]
        UserCulture[] GetCultures();

        [OperationContract]
        [WebInvoke(Method = "GET", BodyStyle = WebMessageBodyStyle.WrappedRequest, ResponseFormat = WebMessageFormat.Json)]
        ObsMember[] GetMyOwnedGroups();

        [OperationContract]
        [WebInvoke(Method = "GET", BodyStyle = WebMessageBodyStyle.WrappedRequest, ResponseFormat = WebMessageFormat.Json)]
        ObsMember[] GetUsersOfOUManager();

        /// <summary>
        /// groupId is an int member id; GetEmployeesByGroup below takes the same kind of id.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", BodyStyle = WebMessageBodyStyle.WrappedRequest, ResponseFormat = WebMessageFormat.Json)]
        ObsMember[] GetRolesByGroup(int groupId);

        [OperationContract]
        [WebInvoke(Method = "GET", BodyStyle = WebMessageBodyStyle.WrappedRequest, ResponseFormat = WebMessageFormat.Json)]
        ObsMember[] GetEmployeesByGroup(int groupId);

        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, ResponseFormat = WebMessageFormat.Json)]
        void SetUserCulture(string culture);
    }
}
