namespace SelleZo.Rad.Web.UI
{
    /// <summary>The social networks and buttons a social share bar offers.</summary>
    public enum SocialNetType
    {
        CompactButton,
        FacebookLike,
        FacebookRecommend,
        FacebookSend,
        FacebookShare,
        GoogleBookmarks,
        GooglePlusOne,
        LinkedInButton,
        LinkedInShare,
        Twitter
    }
}
