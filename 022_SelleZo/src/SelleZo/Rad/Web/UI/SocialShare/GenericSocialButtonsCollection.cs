using System.Collections.ObjectModel;

namespace SelleZo.Rad.Web.UI.SocialShare
{
    /// <summary>The buttons of a social share bar.</summary>
    public class GenericSocialButtonsCollection<T> : Collection<T> where T : RadSocialButtonBase
    {
    }
}
