using System.ComponentModel;
using System.Web.UI;
using SelleZo.Rad.Web.UI.SocialShare;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A bar of buttons sharing the page on social networks.</summary>
    [EmbeddedSkin("SocialShare")]
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadSocialShare : RadWebControl
    {
        private readonly GenericSocialButtonsCollection<RadSocialButtonBase> mainButtons = new GenericSocialButtonsCollection<RadSocialButtonBase>();
        private readonly GenericSocialButtonsCollection<RadSocialButton> compactButtons = new GenericSocialButtonsCollection<RadSocialButton>();

        /// <summary>The buttons shown on the bar.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GenericSocialButtonsCollection<RadSocialButtonBase> MainButtons
        {
            get { return mainButtons; }
        }

        /// <summary>The buttons listed when the compact button is clicked.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GenericSocialButtonsCollection<RadSocialButton> CompactButtons
        {
            get { return compactButtons; }
        }
    }
}
