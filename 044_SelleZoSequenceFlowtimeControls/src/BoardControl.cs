/*
 * Abstract base for board-style widgets. It contributes three view-state-backed client options: a
 * minimum width, the source bucket visibility and a date format. It also registers the board
 * stylesheet from the Sequence8 theme and the shared board script, so each derived board gets
 * both.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Web.Controls;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Flowtime.Controls
{
    #region CLASS DEFINITION
    public abstract class BoardControl : WidgetControl
    {
        #region Consts
        
        /// <summary>
        /// Built once per AppDomain from the shared-resources path, and used as the root for the
        /// board stylesheet.
        /// </summary>
        protected static readonly string BoardThemePath = PathUtil.SharedResourcesVirtualPath + "Themes/Sequence8/";
        #endregion

        #region Properties
        [WidgetOption("minWidth")]
        public Unit MinWidth
        {
            // Defaults to 1366 pixels. The setter stores and notifies only when the value actually
            // changes.
            get { return this.ViewState.Get<Unit>("MinWidth", Unit.Pixel(1366)); }
            set
            {
                if (value != this.MinWidth)
                {
                    this.ViewState.Set<Unit>("MinWidth", value);
                    this.NotifyPropertyChanged("MinWidth");
                }
            }
        }

        [WidgetOption("sourceBucketVisibility")]
        public BoardControlSourceBucketVisibility SourceBucketVisibility
        {
            // With nothing stored, the default value of the enum is returned.
            get { return this.ViewState.Get<BoardControlSourceBucketVisibility>("SourceBucketVisibility"); }
            set
            {
                if (value != this.SourceBucketVisibility)
                {
                    this.ViewState.Set<BoardControlSourceBucketVisibility>("SourceBucketVisibility", value);
                    this.NotifyPropertyChanged("SourceBucketVisibility");
                }
            }
        }

        [WidgetOption("defaultDateTimeFormat")]
        public string DefaultDateTimeFormat
        {
            // A .NET-style date format, defaulting to "d MMM yyyy" (day, abbreviated month,
            // four-digit year).
            get { return this.ViewState.Get<string>("DefaultDateTimeFormat", "d MMM yyyy"); }
            set
            {
                if (value != this.DefaultDateTimeFormat)
                {
                    this.ViewState.Set<string>("DefaultDateTimeFormat", value);
                    this.NotifyPropertyChanged("DefaultDateTimeFormat");
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Adds a stylesheet link after the base sheets. The link goes into the page head when the
        /// page has a server-side header, and otherwise into this control's own children.
        /// </summary>
        protected override void RegisterStyleSheet()
        {
            base.RegisterStyleSheet();

            string url = SelleZo.Sequence.Web.Utility.UrlUtility.GetFingerprint(this.Page.ResolveClientUrl(BoardThemePath + "Flowtime/board.css"));


            var styleLink = new HtmlLink();
            styleLink.Attributes.Add("href", url);
            styleLink.Attributes.Add("type", "text/css");
            styleLink.Attributes.Add("rel", "stylesheet");

            var head = this.Page.Header;
            if (head != null)
            {
                head.Controls.Add(styleLink);
            }
            else
            {
                this.Controls.Add(styleLink);
            }
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Registered under the key "boardjs", so the include is emitted once per page even
            // with several boards on it.
            this.Page.ClientScript.RegisterClientScriptInclude("boardjs", SelleZo.Sequence.Web.Utility.UrlUtility.GetFingerprint(SelleZo.Sequence.Web.Utility.PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/board.min.js"));

        }

        #endregion
    }
    #endregion
}
