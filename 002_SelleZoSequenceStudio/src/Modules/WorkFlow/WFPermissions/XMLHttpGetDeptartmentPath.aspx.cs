/*
 * Answers an XMLHttp request with an XML-typed, UTF-8 response whose body is always empty. The
 * buffer is cleared first, an empty string is written, and any exception is logged before an empty
 * string is written again.
 */
using System;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.WFPermissions
{
    public class XMLHttpGetDeptartmentPath : Studio.BasePages.AdministrationSecuredPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/xml";
            Response.Charset = "utf-8";
            Response.Clear();
            try
            {
                Response.Write(string.Empty);
            }
            catch (Exception exc)
            {
                // Log Error
                Util.LogError(exc, "XMLHttpGetDeptartmentPath.aspx", "Page_Load()");
                Response.Write(string.Empty);
            }
            // Ends the response here, so nothing else from the page is sent after the written
            // body.
            Response.End();
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }
    }
}
