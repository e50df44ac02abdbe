/*
 * Exposes script-callable web methods, with session state enabled, that write and read one named
 * value in the "AnalyticsPublishDesigner" option set handled by PublishDesignerOptionService.
 */
using System.Web.Services;
using SelleZo.Sequence.Design.Web.UI.Shell;
using System.Web.Script.Services;

namespace SelleZo.Sequence.Analytics.Design.Publishing.PublishOptions {
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [WebService(Namespace = "http://vendor.example/sequence/2012/01/Design/Option")]
    [ScriptService]
    public class PublishDesignerOptionUtilityService : DesignerOptionService {

        [WebMethod(EnableSession = true)]
        public void SetPublishDesignerOptionValue(string valueName, object value) {
            base.SetOptionValue("AnalyticsPublishDesigner", valueName, value);
        }

        /// <summary>
        /// Returns the stored value for valueName untyped, exactly as the base lookup gives it.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public object GePublishDesignerOptionValue(string valueName) {
            return base.GetOptionValue("AnalyticsPublishDesigner", valueName);
        }
    }
}
