/*
 * Extends the user message grid with a group id and a cascade flag, both held in ViewState and
 * sent to the client widget $ft.SEQFT.GroupMessages as groupId and cascadeDown. It renders into
 * MessagesContainer and, after the base prerender work, loads the fingerprinted group messages
 * grid script.
 */
using SelleZo.Sequence.DataStreams;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views.Query;
using SelleZo.Sequence.Views.UI;
using SelleZo.Sequence.Web.Utility;
using System;
using System.Web;
using SelleZo.Sequence.Flowtime.Helpers;
using SelleZo.Sequence.Flowtime.Serializer;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Web.Json;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Flowtime.Controls
{
    public class GroupMessagesGridControl : UserMessagesGridControl
    {
        [WidgetOption("groupId")]
        public int GroupId
        {
            get
            {
                // Defaults to 0 when no group id has been stored; the setter flags a change only
                // when the new value differs from this.
                return this.ViewState.Get("GroupId", 0);
            }

            set
            {
                if (value != this.GroupId)
                    this.NotifyPropertyChanged("GroupId");

                this.ViewState.Set("GroupId", value);
            }
        }

        [WidgetOption("cascadeDown")]
        public bool CascadeDown
        {
            get
            {
                // Stored as false until set, so assigning false to a fresh control raises no
                // notification.
                return this.ViewState.Get("CascadeDown", false);
            }

            set
            {
                if (value != this.CascadeDown)
                    this.NotifyPropertyChanged("CascadeDown");

                this.ViewState.Set("CascadeDown", value);
            }
        }

        protected override Panel ContainerPanel
        {
            get { return MessagesContainer; }
        }

        protected override string WidgetFullName
        {
            get { return "$ft.SEQFT.GroupMessages"; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The base runs first, so its script registrations come before this include.
            base.OnPreRender(e);
            this.Page.ClientScript.RegisterClientScriptInclude("groupMessagesGridjs", SelleZo.Sequence.Web.Utility.UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/groupMessagesGrid.min.js"));
        }
     
    }
}
