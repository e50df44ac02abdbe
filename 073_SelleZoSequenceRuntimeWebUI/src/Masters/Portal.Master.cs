/*
 * Code-behind for the portal master page; the protected fields are bound to server controls
 * declared in the markup. OnInit loads the user preferences control into its panel. OnPreRender
 * sets right-to-left direction for RTL cultures and, only when a user is signed in, fills in the
 * logo tooltip, the user name, the picture and the logout link. Most controls are null-checked, so
 * the markup may leave them out. OnInit, however, needs UserPreferencesPlaceHolder to be present.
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
	
public class Portal : SelleZo.Sequence.Runtime.Web.UI.Masters.PortalMasterBasePage
{
    // Declared as the base HtmlControl: Mono's System.Web has no HtmlElement (.NET 4's <html runat="server">).
    protected System.Web.UI.HtmlControls.HtmlControl HtmlTag;
    protected System.Web.UI.HtmlControls.HtmlGenericControl Body;
    protected System.Web.UI.HtmlControls.HtmlForm portal;
    protected SelleZo.Rad.Web.UI.CompositeScriptManager CompositeScriptManager;
    protected SelleZo.Sequence.Client.Web.UI.Controls.AjaxManagerAdapter ajaxManager;
    protected System.Web.UI.WebControls.HyperLink Logo;
    protected System.Web.UI.WebControls.ContentPlaceHolder MenuPlaceHolder;
    protected SelleZo.Sequence.Runtime.Web.UI.WebControls.PortalMenu Menu;
    protected System.Web.UI.WebControls.Label UserLabel;
    protected System.Web.UI.WebControls.HyperLink LogoutLink;
    protected System.Web.UI.HtmlControls.HtmlGenericControl EmployeeImage;
    protected System.Web.UI.WebControls.Panel UserPreferencesPlaceHolder;
    protected System.Web.UI.WebControls.ContentPlaceHolder FirstSectionPlaceHolder;
    protected System.Web.UI.WebControls.ContentPlaceHolder MiddleSectionPlaceHolder;
    protected SelleZo.Sequence.Runtime.Web.UI.WebControls.PortalMenu Submenu;
    protected System.Web.UI.WebControls.ContentPlaceHolder LastSectionPlaceHolder;
    protected System.Web.UI.WebControls.ContentPlaceHolder Content;
    
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);

        // User Preferences Panel
        UserPreferencesControl userPreferences = (UserPreferencesControl)LoadControl("~/_controltemplates/Flowtime/UserPreferencesControl.ascx");
        UserPreferencesPlaceHolder.Controls.Add(userPreferences);
    }
    
    protected override void CreateChildControls()
    {
        base.CreateChildControls();
    }
    
    protected override void OnPreRender(EventArgs e)
    {
        // The base pre-render runs first, so CurrentUser and the base LogoutLink are read after
        // the base class has handled them.
        base.OnPreRender(e);
        
        if (HtmlTag != null
            && SelleZo.Sequence.Globalization.GlobalizationInfo.Current.IsRightToLeft)
        {
            HtmlTag.Attributes["dir"] = "rtl";
        }
        
        if (CurrentUser != null)
        {
            if (Logo != null)
            {
                Logo.ToolTip = RsManager.GetString("Home");
            }
            
            if (UserLabel != null)
            {
                // The name is encoded because Label.Text is written to the page as raw HTML.
                UserLabel.Text = Server.HtmlEncode(GetUserName());
            }
            
            // The update timestamp's ticks go into the image URL, so a changed picture gets a new
            // URL and any cached copy is bypassed.
            DateTime updatedAt = Engine.GetService<IObsPictureService>().GetUserPictureUpdatedAt(CurrentUser.UserId);
            
            if (EmployeeImage != null)
            {
                // The picture is requested at 40x40 through the DisplayUserPicture handler for the
                // signed-in user's ID.
                EmployeeImage.Style.Add(HtmlTextWriterStyle.BackgroundImage, string.Format("url('DisplayUserPicture.axd?userId={0}&width=40&height=40&updatedAt={1}');", CurrentUser.UserId, updatedAt.Ticks));
            }

            SetLogoutLink();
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
}
}
