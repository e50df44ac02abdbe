/*
 * Base for pages that edit table records: the record id comes from the "id" request value in Init.
 * On the first request the page fills labels and titles, and it loads the record only when the
 * user holds Write permission. Script variables are registered on every request.
 */
using System;
using System.Threading;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Studio.BasePages
{
    public class TableUpdateBasePage : EntityQueryPage
    {
        #region Private Fields

        /// <summary>
        /// Starts as Guid.Empty.
        /// </summary>
        private Guid id = new Guid();

        #endregion

        #region Public Properties

        [CLSCompliant(false)]
        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }

        #endregion

        #region Event Handlers

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Runs after the PreInit permission check, so a refused user never reaches it.
            GuidUtil.TryParse(Request["id"], out id);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!IsPostBack)
            {
                SetLabels();
                SetTitles();
                // Pages that lower MinimumPermissionsRequired to Read pass PreInit with Read
                // permission, so they get labels but no data.
                if (Permission == TablePermissionAccess.Write)
                {
                    LoadData();
                }
            }

            RegisterJavascriptVariables();
        }

        #endregion

        #region Virtual methods

        protected virtual void SetLabels()
        {
        }

        protected virtual void SetTitles()
        {
        }

        protected virtual void RegisterJavascriptVariables()
        {
        }

        protected virtual void LoadData()
        {
        }

        protected virtual void RedirectDataViewPage()
        {
            try
            {
                Response.Redirect("QueryDataView.aspx?queryPath=" + QueryPath, true);
            }
            catch (ThreadAbortException)
            {
            }
        }

        #endregion
    }
}
