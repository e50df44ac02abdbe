/*
 * Code-behind for the process portal master page. Like the portal master, it loads user
 * preferences in OnInit and sets RTL direction at pre-render. For a signed-in user it shows the
 * original user's display name, a 30x30 picture, the logout link and a greeting based on the time
 * of day. When the session runs under a delegated identity, it also shows whose identity is in
 * use. Most controls are null-checked, but UserPreferencesPlaceHolder and, in the delegation case,
 * EmployeeDelegation must exist in the markup.
 */
namespace SelleZo.Sequence.Runtime.Web.UI.Masters
{
	using SelleZo.Rad.Web.UI;
	using SelleZo.Sequence.Client.Web.UI.Controls;
	using SelleZo.Sequence.Flowtime.Controls;
	using SelleZo.Sequence.Runtime.Web.UI.Localization;
	using RsManager = SelleZo.Sequence.Runtime.Web.UI.Localization.RsManager;
	using SelleZo.Sequence.Runtime.Web.UI.WebControls;
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	
public class ProcessPortal : SelleZo.Sequence.Runtime.Web.UI.Masters.PortalMasterBasePage
{
    // Declared as the base HtmlControl: Mono's System.Web has no HtmlElement (.NET 4's <html runat="server">).
    protected System.Web.UI.HtmlControls.HtmlControl HtmlTag;
    protected System.Web.UI.HtmlControls.HtmlGenericControl Body;
    protected System.Web.UI.HtmlControls.HtmlForm portal;
    protected SelleZo.Rad.Web.UI.CompositeScriptManager CompositeScriptManager;
    protected SelleZo.Sequence.Client.Web.UI.Controls.AjaxManagerAdapter ajaxManager;
    protected System.Web.UI.WebControls.ContentPlaceHolder MenuPlaceHolder;
    protected SelleZo.Sequence.Runtime.Web.UI.WebControls.PortalMenu Menu;
    protected SelleZo.Sequence.Runtime.Web.UI.WebControls.PortalMenu Submenu;
    protected System.Web.UI.WebControls.Panel UserPreferencesPlaceHolder;
    protected System.Web.UI.HtmlControls.HtmlGenericControl EmployeeImage;
    protected System.Web.UI.WebControls.Label GreetingLabel;
    protected System.Web.UI.WebControls.Label UserLabel;
    protected System.Web.UI.WebControls.HyperLink LogoutLink;
    protected System.Web.UI.HtmlControls.HtmlGenericControl EmployeeDelegation;
    protected System.Web.UI.HtmlControls.HtmlGenericControl Icon;
    protected System.Web.UI.WebControls.Label Title;
    protected System.Web.UI.WebControls.ContentPlaceHolder FirstSectionPlaceHolder;
    protected System.Web.UI.WebControls.ContentPlaceHolder MiddleSectionPlaceHolder;
    protected System.Web.UI.WebControls.ContentPlaceHolder LastSectionPlaceHolder;
    protected System.Web.UI.WebControls.ContentPlaceHolder Content;
    
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        
        // User Preferences Panel
        UserPreferencesControl userPreferences = (UserPreferencesControl)LoadControl("~/_controltemplates/Flowtime/UserPreferencesControl.ascx");
        // The preferences control is added during Init so that it takes part in view state and
        // postbacks.
        UserPreferencesPlaceHolder.Controls.Add(userPreferences);
    }
    
    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        
        if (HtmlTag != null
            && SelleZo.Sequence.Globalization.GlobalizationInfo.Current.IsRightToLeft)
        {
            HtmlTag.Attributes["dir"] = "rtl";
        }
        
        if (CurrentUser != null)
        {
            if (UserLabel != null)
            {
                // The tooltip gets the raw name; the label text is encoded because Label.Text is
                // rendered as HTML.
                UserLabel.ToolTip = CurrentUser.OriginalUserInfo.DisplayName;
                UserLabel.Text = HttpUtility.HtmlEncode(CurrentUser.OriginalUserInfo.DisplayName);
                // Delegation is shown only when the acting user differs from the original one and
                // the original ID is positive, so an original ID of 0 or less never triggers it.
                if (CurrentUser.UserId != CurrentUser.OriginalUserId && CurrentUser.OriginalUserId > 0)
                {
                    // The resource text goes into InnerHtml as is, while the delegate's display
                    // name is HTML-encoded inside the span.
                    EmployeeDelegation.InnerHtml = SelleZo.Sequence.Runtime.Web.UI.Localization.RsManager.GetString("DelegationLoggedInAs") + "<span>" + HttpUtility.HtmlEncode(CurrentUser.CurrentUserInfo.DisplayName) + "</span>";
                    
                }
            }
            
            // The picture timestamp's ticks make the URL change whenever the picture is updated,
            // which bypasses browser caching.
            DateTime updatedAt = Engine.GetService<IObsPictureService>().GetUserPictureUpdatedAt(CurrentUser.UserId);
            
            if (EmployeeImage != null)
            {
                EmployeeImage.Style.Add(HtmlTextWriterStyle.BackgroundImage, string.Format("url('DisplayUserPicture.axd?userId={0}&width=30&height=30&updatedAt={1}')", CurrentUser.UserId, updatedAt.Ticks));
            }
            
            SetLogoutLink();
            
            SetGreeting();
        }
    }
    
    private void SetLogoutLink()
    {
        if (LogoutLink != null)
        {
            LogoutLink.Text = RsManager.GetString("Logout");
            // If the base class gives no logout URL, the one from the markup is kept.
            LogoutLink.NavigateUrl = base.LogoutLink ?? LogoutLink.NavigateUrl;
        }
    }
    
    private void SetGreeting()
    {
        if (GreetingLabel != null)
        {
            // The server's current time is converted to the user's time, so the greeting follows
            // the user's own clock.
            DateTime engineTime = this.Engine.EngineTimeToCurrentUserTime(System.DateTime.Now);
            
            // Hours 5 to 11 give GoodMorning. Any other hour below 17 gives GoodAfternoon, which
            // includes 0 to 4; for example, hour 3 fails the first test and passes the second.
            // Hours 17 to 23 give GoodEvening.
            if (engineTime.Hour < 12 && engineTime.Hour >= 5)
            {
                GreetingLabel.Text = SelleZo.Sequence.Runtime.Web.UI.Localization.RsManager.GetString("GoodMorning");
            }
            else if (engineTime.Hour < 17)
            {
                GreetingLabel.Text = SelleZo.Sequence.Runtime.Web.UI.Localization.RsManager.GetString("GoodAfternoon");
            }
            else
            {
                GreetingLabel.Text = SelleZo.Sequence.Runtime.Web.UI.Localization.RsManager.GetString("GoodEvening");
            }
        }
    }
}
}
