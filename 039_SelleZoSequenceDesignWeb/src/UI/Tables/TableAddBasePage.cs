/*
 * Base page for adding a row to an entity-query table. After the base load it calls the SetLabels
 * and SetTitles hooks on the first request only. It also offers a redirect back to QueryDataView
 * for the same queryPath.
 */
using SelleZo.Sequence.Web.Security;
using System;
using System.Threading;

namespace SelleZo.Sequence.Design.Web.UI.Tables
{
    public class TableAddBasePage : EntityQueryPage
    {
        #region Overridden

        #region Overridden - AspNetPage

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
        }

        #endregion Overridden - AspNetPage

        #endregion Overridden

        #region Virtual methods

        protected virtual void SetLabels()
        {
        }

        protected virtual void SetTitles()
        {
        }

        protected virtual void RedirectDataViewPage()
        {
            try
            {
                // Passing true ends the response by throwing ThreadAbortException, which is caught
                // so that the expected abort does not surface as an error.
                Response.Redirect("~/Web/UI/Tables/QueryDataView.aspx?queryPath=" + AntiXss.UrlEncode(QueryPath), true);
            }
            catch (ThreadAbortException)
            {
            }
        }

        #endregion Virtual methods
    }
}
