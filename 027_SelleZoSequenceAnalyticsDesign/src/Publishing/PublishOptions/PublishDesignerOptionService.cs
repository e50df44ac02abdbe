/*
 * Supplies PublishDesignerOptions as the option object for the "AnalyticsPublishDesigner" option
 * set, the same key that PublishDesignerOptionUtilityService reads and writes.
 */
using SelleZo.Sequence.Design.Services;

namespace SelleZo.Sequence.Analytics.Design.Publishing.PublishOptions {
    public class PublishDesignerOptionService : DesignerOptionServiceBase {

        public PublishDesignerOptionService()
            : base("AnalyticsPublishDesigner") {
        }
        
        protected override SelleZo.Sequence.Design.Services.DesignerOptions CreateDesignerOption() {
            return new PublishDesignerOptions();
        }
    }
}
