/*
 * A web part for a report viewer. All of its settings use Shared personalization, so every user
 * sees the same report configuration. VisualEditor edits the settings, and OnPreRender copies them
 * onto the VisualControl loaded from its .ascx template.
 */
using System;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Flowtime.SharePoint.Editors;
using SelleZo.Sequence.Flowtime.Controls;
using SelleZo.Sequence.Flowtime.SharePoint.Resources;

namespace SelleZo.Sequence.Flowtime.SharePoint
{
    /// <summary>
    /// ToolboxItem(false) keeps this part out of the designer toolbox.
    /// </summary>
    [ToolboxItemAttribute(false)]
    public class Visual : BaseWebPart<VisualControl>
    {
        private string reportServerUrl;
        private string reportPath;
        private string title;
        private bool showPager;
        private string reportWidth;
        private string reportHeight;
        /// <summary>
        /// These Unit fields start as Unit.Empty. The width and height above are plain strings.
        /// </summary>
        private Unit reportViewerWidth;
        private Unit reportViewerHeight;
        private string dimensionsFilterEvent;

        /// <summary>
        /// Shared scope stores one server URL for all users of the page.
        /// </summary>
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public string ReportServerUrl
        {
            get { return reportServerUrl; }
            set { reportServerUrl = value; }
        }

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public string ReportPath
        {
            get { return reportPath; }
            set { reportPath = value; }
        }

        /// <summary>
        /// The value is kept as TitleReport but is assigned to the control's Title property in
        /// OnPreRender.
        /// </summary>
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public string TitleReport
        {
            get { return title; }
            set { title = value; }
        }

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public bool ShowPager
        {
            get { return showPager; }
            set { showPager = value; }
        }

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public string ReportWidth
        {
            get { return reportWidth; }
            set { reportWidth = value; }
        }

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public string ReportHeight
        {
            get { return reportHeight; }
            set { reportHeight = value; }
        }

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public Unit ReportViewerWidth
        {
            get { return reportViewerWidth; }
            set { reportViewerWidth = value; }
        }

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public Unit ReportViewerHeight
        {
            get { return reportViewerHeight; }
            set { reportViewerHeight = value; }
        }

        /// <summary>
        /// The value is passed to the control as FilterEventName.
        /// </summary>
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public string DimensionsFilterEvent
        {
            get { return dimensionsFilterEvent; }
            set { dimensionsFilterEvent = value; }
        }

        public override VisualControl GetControl()
        {
            return this.Page.LoadControl(ControlTemplatesUrl + "VisualControl.ascx") as VisualControl;
        }

        protected override List<EditorPart> GetEditors()
        {
            return new List<EditorPart>() { new VisualEditor() };
        }

        /// <summary>
        /// Values are copied after the base PreRender and only when the template loaded as a
        /// VisualControl. That way, editor changes applied during this request reach the report
        /// viewer.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (Control != null)
            {
                Control.ReportHeight = ReportHeight;
                Control.ReportWidth = ReportWidth;
                Control.ReportPath = ReportPath;
                Control.ReportServerUrl = ReportServerUrl;
                Control.Title = TitleReport;
                Control.ShowPager = ShowPager;
                Control.FilterEventName = DimensionsFilterEvent;
                Control.ReportViewerHeight = ReportViewerHeight;
                Control.ReportViewerWidth = ReportViewerWidth;
            }
        }
    }
}
