/*
 * Code-behind for the page that adds an external assembly record through an ExternalAssemblyEditor
 * inside a TableAddPage master. The title and script variables are set only on the first request.
 * The master's Add button is wired on every load, and its handler validates the page, saves the
 * editor and redirects to the data view.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.XPath;
using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI.Externals.Resources;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.Tables.Interfaces;
using SelleZo.Sequence.Specialized;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Externals;
using SelleZo.Sequence.Business.Externals;
using SelleZo.Sequence.Client.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources.WSDLAssembly;
using SelleZo.Sequence.Specialized.Data;
using SelleZo.Sequence.Design.Web.UI.Tables.Constants;

namespace SelleZo.Sequence.Design.Web.UI.Externals.Tables
{
    public partial class AddExternalAssembly : TableAddBasePage
    {
        #region Properties

        private ExternalAssemblyEditor ExternalAssemblyEditor
        {
            get
            {
                return ExternalAssemblyEditorControl;
            }
        }

        #endregion

        #region Methods

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                SetTitles();
                RegisterJavascriptVariables();
            }

            // Event subscriptions are not kept between requests, so the handler is attached on
            // every load, postbacks included. Without it the Add click would do nothing.
            Master.AddButtonClick += new EventHandler<EventArgs>(Master_AddButtonClick);
        }

        protected override void SetTitles()
        {
            // The label reads as the AddRecordTo resource string and the ExternalServiceConsumers
            // table name, joined by ": ".
            lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.AddRecordTo, RsTableNames.ExternalServiceConsumers);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }
        protected override void SetStyles()
        {
            DesignUtils.RegisterStyleSheet(Page, "externalscss", "~/Web/UI/Resources/Styles/Externals/Externals.css");
        }

        #endregion

        #region Event Handlers
        private void Master_AddButtonClick(object sender, EventArgs e)
        {
            // When validation fails the method returns at once: nothing is saved and the form
            // stays on screen.
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                // The redirect runs only after Save returns without throwing.
                ExternalAssemblyEditor.Save();

                RedirectDataViewPage();
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                this.GetService<IUIService>().ShowError(ex);
            }
        }
        #endregion
        #region Nested Types

        /// <summary>
        /// Hides the base Master with one typed as TableAddPage. The cast throws if the page is
        /// given any other master.
        /// </summary>
        public new TableAddPage Master
        {
            get
            {
                return (TableAddPage)base.Master;
            }
        }

        #endregion
    }
}
