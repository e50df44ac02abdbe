/*
 * Accepts a post from a modal dialog, stores its data in session state, and ends the response
 * without rendering. The object query value names a form field, whose non-empty value is stored
 * under that same name. The extraData query value is a session key under which the whole posted
 * form is stored. Only logged-in users are allowed through.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace SelleZo.Sequence.Design.Web.UI.Common.Pages
{
    public partial class ModalDialogHelper : SequencePage
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.ProcessObject();
            this.ProcessExtraData();
            // Response.End stops the request here, so no page markup is rendered and later
            // lifecycle events do not run.
            this.Response.End();
        }

        private void ProcessObject()
        {
            string objectKey = Request.QueryString["object"];
            if (!string.IsNullOrEmpty(objectKey))
            {
                // An empty or missing field leaves any earlier session value under that key
                // unchanged.
                string value = this.Request.Form.Get(objectKey);
                if (!string.IsNullOrEmpty(value))
                {
                    this.Session[objectKey] = value;
                }
            }
        }

        private void ProcessExtraData()
        {
            string objectKey = Request.QueryString["extraData"];
            if (!string.IsNullOrEmpty(objectKey))
            {
                // Form.ToString returns the whole posted collection as one URL-encoded string,
                // such as a=1&b=2.
                string value = this.Request.Form.ToString();
                if (!string.IsNullOrEmpty(value))
                {
                    this.Session[objectKey] = value;
                }
            }
        }

        /// <summary>
        /// Determines whether the specified user has access to this page.
        /// </summary>
        /// <returns><c>true</c> if the specified user has access to this page; otherwise, <c>false</c>.</returns>
        protected override bool IsAccessAllowed()
        {
            return IsLoggedIn();
        }
    }
}
