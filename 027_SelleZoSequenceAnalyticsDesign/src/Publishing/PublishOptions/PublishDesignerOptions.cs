/*
 * Gives typed access to the publish designer's stored options; each property reads and writes one
 * string-keyed entry through the base Get and Set.
 */
using System;
using SelleZo.Sequence.Design.Services;

namespace SelleZo.Sequence.Analytics.Design.Publishing.PublishOptions {

    public class PublishDesignerOptions : SelleZo.Sequence.Design.Services.DesignerOptions {

        public string PageName {
            get { return Get<string>("PageName"); }
            set { Set<string>("PageName", value); }
        }

        public bool OverwritePageIfExists {
            // The three boolean options pass true to Get as their default value, while PageName
            // and LayoutTemplateId pass none.
            get { return Get<bool>("OverwritePageIfExists", true); }
            set { Set<bool>("OverwritePageIfExists", value); }
        }

        public Guid LayoutTemplateId {
            get { return Get<Guid>("LayoutTemplateId"); }
            set { Set<Guid>("LayoutTemplateId", value); }
        }

        public bool SharePointComponents {
            get { return Get<bool>("SharePointComponents", true); }
            set { Set<bool>("SharePointComponents", value); }
        }

        public bool Dataset {
            get { return Get<bool>("Dataset", true); }
            set { Set<bool>("Dataset", value); }
        }
    }
}
