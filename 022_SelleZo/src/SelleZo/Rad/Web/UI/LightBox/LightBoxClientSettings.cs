using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The light box's browser behaviour: keyboard navigation, how the user moves between items, and the animations.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class LightBoxClientSettings
    {
        private LightBoxAnimationSettings animationSettings;

        [DefaultValue(true)]
        public bool AllowKeyboardNavigation { get; set; }

        [DefaultValue(LightBoxNavigationMode.Button)]
        public LightBoxNavigationMode NavigationMode { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public LightBoxAnimationSettings AnimationSettings
        {
            get { return animationSettings ?? (animationSettings = new LightBoxAnimationSettings()); }
        }

        public LightBoxClientSettings()
        {
            AllowKeyboardNavigation = true;
            NavigationMode = LightBoxNavigationMode.Button;
        }
    }

    /// <summary>The animations of the light box: when it shows, hides, and moves to the previous or next item.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class LightBoxAnimationSettings
    {
        [DefaultValue(LightBoxAnimationType.Fade)]
        public LightBoxAnimationType ShowAnimation { get; set; }

        [DefaultValue(LightBoxAnimationType.Fade)]
        public LightBoxAnimationType HideAnimation { get; set; }

        [DefaultValue(LightBoxAnimationType.Fade)]
        public LightBoxAnimationType PrevAnimation { get; set; }

        [DefaultValue(LightBoxAnimationType.Fade)]
        public LightBoxAnimationType NextAnimation { get; set; }

        public LightBoxAnimationSettings()
        {
            ShowAnimation = LightBoxAnimationType.Fade;
            HideAnimation = LightBoxAnimationType.Fade;
            PrevAnimation = LightBoxAnimationType.Fade;
            NextAnimation = LightBoxAnimationType.Fade;
        }
    }

    /// <summary>How the user moves between the light box's items.</summary>
    public enum LightBoxNavigationMode
    {
        /// <summary>Previous and next buttons.</summary>
        Button,
        /// <summary>Clicking the left or right half of the item.</summary>
        Zone
    }

    /// <summary>An animation of the light box.</summary>
    public enum LightBoxAnimationType
    {
        None,
        Fade,
        Resize,
        Slide
    }
}
