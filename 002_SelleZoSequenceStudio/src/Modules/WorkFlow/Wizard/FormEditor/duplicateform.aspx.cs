/*
 * Any request to this page is redirected straight to the form designer's editor URL.
 */
using System;
using SelleZo.Sequence.Design.Web.UI.Forms;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
    public class duplicateform : FormPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Redirect(this.FormDesigner.GetEditorUrl());
        }
    }
}
