using System;
using System.ComponentModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A button of a social share bar, sharing on the network its type names.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class RadSocialButtonBase
    {
        /// <summary>The network and kind of button.</summary>
        public virtual SocialNetType SocialNetType { get; set; }
    }

    /// <summary>A share button of any network.</summary>
    public class RadSocialButton : RadSocialButtonBase
    {
    }

    /// <summary>The Facebook buttons.</summary>
    public enum FacebookNetType
    {
        FacebookLike,
        FacebookSend,
        FacebookShare,
        FacebookRecommend
    }

    /// <summary>A Facebook button; its network type is the Facebook button it is.</summary>
    public class RadFacebookButton : RadSocialButtonBase
    {
        public FacebookNetType ButtonType { get; set; }

        public override SocialNetType SocialNetType
        {
            get { return (SocialNetType)Enum.Parse(typeof(SocialNetType), ButtonType.ToString()); }
            set { ButtonType = (FacebookNetType)Enum.Parse(typeof(FacebookNetType), value.ToString()); }
        }
    }

    /// <summary>The Twitter button.</summary>
    public class RadTwitterButton : RadSocialButtonBase
    {
        public RadTwitterButton()
        {
            SocialNetType = SocialNetType.Twitter;
        }
    }

    /// <summary>The Google +1 button.</summary>
    public class RadGoogleButton : RadSocialButtonBase
    {
        public RadGoogleButton()
        {
            SocialNetType = SocialNetType.GooglePlusOne;
        }
    }

    /// <summary>The button that opens the compact list of share buttons.</summary>
    public class RadCompactButton : RadSocialButtonBase
    {
        public RadCompactButton()
        {
            SocialNetType = SocialNetType.CompactButton;
        }
    }

    /// <summary>The LinkedIn share button.</summary>
    public class RadLinkedInButton : RadSocialButtonBase
    {
        public RadLinkedInButton()
        {
            SocialNetType = SocialNetType.LinkedInShare;
        }
    }
}
