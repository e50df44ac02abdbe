/*
 * Frame host for the employee editor. Page_Load builds the URLs of a header frame
 * (ExistEmployee.aspx) and a data frame (UpdateEmployee.aspx) from query values. It writes them as
 * JavaScript variables ahead of the page markup.
 */
using System;
using System.Text;

namespace SelleZo.Sequence.Studio.Tables
{
    using System.Web.UI;
    using SelleZo.Sequence.Studio.BasePages;
    using SelleZo.Sequence.Web.Security;

    public class HandleEmployee : EmployeeSecuredPage
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // empID wins and Id is the fallback; if both are missing, both URLs carry an empty ID.
            string qsEmployeeID = Request.QueryString["empID"] ?? Request.QueryString["Id"];

            string qsGroupID = Request.QueryString["groupID"];
            string qsPageNum = Request.QueryString["PageNum"];
            string qsOpener = Request.QueryString["opener"];
            string qsStartFrom = Request.QueryString["StartFrom"];
            string qsQueryPath = Request.QueryString["queryPath"];

            string srcFrameHeader = "ExistEmployee.aspx?empID=" + qsEmployeeID;
            // Values are joined unencoded, and absent ones become empty, e.g. no PageNum gives
            // "PageNum=&". tableId is read through Request, so it can also come from form or
            // cookies.
            string srcFrameData = "UpdateEmployee.aspx?Id=" + qsEmployeeID + "&PageNum=" + qsPageNum + "&StartFrom="
                                  + qsStartFrom + "&opener=" + qsOpener
                                  + "&groupID=" + qsGroupID + "&tableId=" + Request["tableId"]
                                  + "&queryPath=" + qsQueryPath;

            StringBuilder builder = new StringBuilder();
            builder.Append("<script type='text/javascript'>");
            // Each URL is JavaScript-encoded and placed inside the single quotes written here.
            builder.Append("var frmHeaderSrc ='" + AntiXss.JavaScriptEncode(srcFrameHeader,false) + "';");
            builder.Append("var  frmDataSrc='" + AntiXss.JavaScriptEncode(srcFrameData, false) + "';");
            builder.Append("</script>");
            Response.Write(builder.ToString());
        }

        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }
    }
}
