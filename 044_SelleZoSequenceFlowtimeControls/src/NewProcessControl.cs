/*
 * Widget that passes a category id and a flag for showing the list in a separate window to the
 * client widget $ft.SEQFT.NewProcess, as categoryId and showListSeparateWindow. It renders into
 * newProcessPanel and loads the fingerprinted new process script during prerender, after the base
 * prerender work.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Views.Setup;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Setup.Web.UI;
using SelleZo.Sequence.DataStreams;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Repository.Models;
using SelleZo.Sequence.Flowtime.Helpers;
using SelleZo.Sequence.Flowtime.Serializer;

namespace SelleZo.Sequence.Flowtime.Controls
{
    public class NewProcessControl: WidgetControl
    {
        protected Panel newProcessPanel;


        [WidgetOption("categoryId")]
        public Guid Category
        {
            // Guid.Empty is the stored default, so assigning Guid.Empty to a fresh control raises
            // no change notification.
            get { return ViewState.Get("Category", Guid.Empty); }
            set
            {
                if (value != this.Category)
                    NotifyPropertyChanged("Category");

                ViewState.Set("Category", value);
            }
        }

        /// <summary>
        /// The client option name shortens the property name to showListSeparateWindow; the value
        /// stays false until set.
        /// </summary>
        [WidgetOption("showListSeparateWindow")]
        public bool ShowListInSeparateWindow
        {
            get { return ViewState.Get("ShowListInSeparateWindow", false); }
            set
            {
                if (value != this.ShowListInSeparateWindow)
                    NotifyPropertyChanged("ShowListInSeparateWindow");

                ViewState.Set("ShowListInSeparateWindow", value);
            }
        }

        protected override Panel ContainerPanel
        {
            get { return newProcessPanel; }
        }

        protected override string WidgetFullName
        {
            get { return "$ft.SEQFT.NewProcess"; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.Page.ClientScript.RegisterClientScriptInclude("newProcessjs", SelleZo.Sequence.Web.Utility.UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/newProcess.min.js"));
        }
    }
}
