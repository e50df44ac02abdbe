/*
 * Base page for updating one row of an entity-query table. OnInit reads the row Id from the
 * request's "id" value. On the first request, OnLoad then calls the label and title hooks. It
 * calls LoadData only when the page's permission is Write.
 */
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.Security;
using System;
using System.Threading;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Tables
{
    public class TableUpdateBasePage : EntityQueryPage
    {
        private Guid id;
        [CLSCompliant(false)]
        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }

        #region Overridden

        #region Overridden - AspNetPage

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Read in OnInit so that Id is already set when OnLoad calls LoadData.
            GuidUtil.TryParse(Request["id"], out id);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!IsPostBack)
            {
                SetLabels();
                SetTitles();
                // Permission is computed in OnPreInit, so with Read access the page still shows
                // labels and titles but loads no row data.
                if (Permission == TablePermissionAccess.Write)
                {
                    LoadData();
                }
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

        protected virtual void LoadData()
        {
        }

        protected virtual void RedirectDataViewPage()
        {
            try
            {
                // endResponse true aborts the thread, and the catch keeps that expected abort from
                // propagating.
                Response.Redirect("~/Web/UI/Tables/QueryDataView.aspx?queryPath=" + AntiXss.UrlEncode(QueryPath), true);
            }
            catch (ThreadAbortException)
            {
            }
        }

        #endregion Virtual methods
    }
}
