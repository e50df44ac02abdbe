/*
 * Hosts an analytics dashboard user control as a SharePoint web part. Three shared settings (data
 * stream URL, data stream name and layout) are stored through personalization. The base class
 * loads the control on first access. During pre-render, after the base class has pushed culture
 * and site URL, this part copies its settings onto the control along with fixed transport, theme
 * and grid-mode values.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Web.UI.WebControls.WebParts;
using System.Web.Script.Serialization;

using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using SelleZo.Sequence.Globalization;

using SelleZo.Sequence.Controls;
using SelleZo.Sequence.Flowtime.Services;
using SelleZo.Sequence.Flowtime.Controls;
using SelleZo.Sequence.Flowtime.SharePoint.Editors;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Flowtime.SharePoint
{
    [ToolboxItemAttribute(false)]
    public class AnalyticsDashboard : BaseWebPart<AnalyticsDashboardControl>
    {
        /// <summary>
        /// Starts empty rather than null, so the control receives an empty string until an editor
        /// sets a stream.
        /// </summary>
        private string dataStreamUrl = string.Empty;
        [Personalizable(PersonalizationScope.Shared)]
        public string DataStreamUrl
        {
            get { return dataStreamUrl; }
            set { dataStreamUrl = value; }
        }

        private string dataStreamName = string.Empty;
        [Personalizable(PersonalizationScope.Shared)]
        public string DataStreamName
        {
            get { return dataStreamName; }
            set { dataStreamName = value; }
        }

        /// <summary>
        /// Used when no layout has been saved for the part.
        /// </summary>
        private string layout = "Default";
        [Personalizable(PersonalizationScope.Shared)]
        public string Layout
        {
            get { return layout; }
            set { layout = value; }
        }


        /// <summary>
        /// Loads the .ascx from the version-specific templates folder. The `as` cast yields null if
        /// the loaded control is of another type, and every caller checks for null before use.
        /// </summary>
        public override AnalyticsDashboardControl GetControl()
        {
            return Page.LoadControl(ControlTemplatesUrl + "AnalyticsDashboardControl.ascx") as AnalyticsDashboardControl;
        }

        protected override List<EditorPart> GetEditors()
        {
            return new List<EditorPart>()
            {
                new AnalyticsDashboardEditor()
            };
        }
              

        /// <summary>
        /// Runs the base pre-render first, so culture and server-relative URL are already on the
        /// control. The transport, theme and server grid mode are fixed here and cannot be changed
        /// through personalization.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (Control != null)
            {
                this.Control.DataStreamUrl = this.DataStreamUrl;
                this.Control.DataStreamName = this.DataStreamName;
                this.Control.Transport = "flowtime";
                this.Control.ThemeName = "Default";
                this.Control.Mode = DashboardControlGridMode.Server;
                this.Control.Layout = Layout;
            }
        }
    }
}
