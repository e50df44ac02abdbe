/*
 * Base for pages that add table records: labels and titles are set on the first request only,
 * script variables are registered on every request, and a helper returns to the query's data view.
 */
using System;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Administration;
using System.Threading;

namespace SelleZo.Sequence.Studio.BasePages
{
    public class TableAddBasePage : EntityQueryPage
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!IsPostBack)
            {
                SetLabels();
                SetTitles();
            }

            RegisterJavascriptVariables(); 
        }

        protected virtual void SetLabels()
        {
        }

        protected virtual void SetTitles()
        {
        }

        protected virtual void RegisterJavascriptVariables()
        {
        }

        protected virtual void RedirectDataViewPage()
        {
            try
            {
                // Redirect with endResponse true throws ThreadAbortException. Catching it does not
                // stop the abort; the runtime raises it again at the end of the catch block.
                Response.Redirect("QueryDataView.aspx?queryPath=" + QueryPath, true);
            }
            catch (ThreadAbortException)
            {
            }
        }
    }
}
