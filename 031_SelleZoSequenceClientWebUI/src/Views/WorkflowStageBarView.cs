/*
 * Renders the workflow's stages as a strip of list items between two scroll images, inside a
 * one-row table whose second cell holds a slider div. Render reads the WorkflowStageBarViewModel
 * from DataContext and writes nothing when there is no model or no stages. The table starts with
 * visibility:hidden and both scroll images with display:none, and PreRender registers the
 * Stages.js script with the page. Scroll image roles swap with text direction, while left.png
 * stays before the list and right.png after it.
 */
namespace SelleZo.Sequence.Client.Web.UI.Views
{   
    using System;
    using System.Linq;
    using System.Web;  
    using System.Web.UI;   
    using SelleZo.Rad.Web.UI.WidgetCalendar;
    using SelleZo.Sequence.Client.Controllers;
    using SelleZo.Sequence.Client.Models;
    using SelleZo.Sequence.Client.ViewModels;
    using SelleZo.Sequence.Client.Web.Utils;   
    using SelleZo.Sequence.Client.Views;
    using SelleZo.Sequence.Globalization;
    
    using Client = SelleZo.Sequence.Client;

    public class WorkflowStageBarView : Control, IWorkflowStageBarUIView
    {
        WorkflowStageBarViewModel model;

        public object DataContext
        {
            get
            {
                return model;
            }
            set
            {
                // Any value that is neither a WorkflowStageBarViewModel nor null throws
                // InvalidCastException here.
                model = (WorkflowStageBarViewModel)value;
            }
        }

        /// <summary>
        /// Base URL for the scroller images; left.png and right.png are appended to it.
        /// </summary>
        protected string ImagesLocaltion
        {
            get { return Client.Web.Utils.PathUtil.ThemePath + "WorkflowExplorer/Images/"; }
        }
       
        /// <summary>
        /// Has nothing to reset, because the control keeps no state beyond the model, and Render
        /// reads that each time.
        /// </summary>
        public void Invalidate()
        {
            
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Keyed by the Page type and "Stages.js", so the script tag is written once per page
            // even when several stage bars render; the path is attribute-encoded because it sits
            // inside src.
            Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "Stages.js", String.Format("<script src=\"{0}\" type=\"text/javascript\"></script>", HttpUtility.HtmlAttributeEncode(Client.Web.Utils.PathUtil.SharedResourcesPath + "Components/WorkflowExplorer/JavaScript/Stages.js")), false);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            WorkflowStageBarViewModel model = DataContext as WorkflowStageBarViewModel;

            if (model != null && model.HasStages)
            {
                // visibility:hidden keeps the table's layout space, unlike the display:none given
                // to the scroll images.
                writer.AddStyleAttribute(HtmlTextWriterStyle.Visibility, "hidden");
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "weStagesTable");
                writer.RenderBeginTag(HtmlTextWriterTag.Table);

                writer.RenderBeginTag(HtmlTextWriterTag.Tr);

                writer.AddAttribute(HtmlTextWriterAttribute.Class, "weStagesCell");
                writer.RenderBeginTag(HtmlTextWriterTag.Td);

                // Right-to-left cultures add weStagesRtl to the stages div.
                if (SelleZo.Sequence.Globalization.GlobalizationInfo.Current.IsRightToLeft)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "weStages weStagesRtl");
                }
                else
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "weStages");
                }

                writer.RenderBeginTag(HtmlTextWriterTag.Div);

                RenderLeftScroller(writer, SelleZo.Sequence.Globalization.GlobalizationInfo.Current.IsLeftToRight);

                writer.AddAttribute(HtmlTextWriterAttribute.Class, "weStagesContainer");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);

                writer.AddAttribute(HtmlTextWriterAttribute.Class, "weStagesList");
                writer.RenderBeginTag(HtmlTextWriterTag.Ul);

                // Found once so the loop can mark the final item with weStageItemWrapperLast.
                StageData lastItem = model.Stages.LastOrDefault();

                foreach (var item in model.Stages)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, item.Equals(lastItem) ? "weStageItemWrapper weStageItemWrapperLast" : "weStageItemWrapper");
                    writer.RenderBeginTag(HtmlTextWriterTag.Li);

                    writer.AddAttribute(HtmlTextWriterAttribute.Class, item.Selected ? "weStageItem weStageItemActive" : "weStageItem");
                    writer.RenderBeginTag(HtmlTextWriterTag.Div);

                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "weStageItemText");
                    // The name is used twice: as the title tooltip and as HTML-encoded text.
                    writer.AddAttribute(HtmlTextWriterAttribute.Title, item.Name);
                    writer.RenderBeginTag(HtmlTextWriterTag.Div);
                    writer.WriteEncodedText(item.Name);
                    writer.RenderEndTag();

                    writer.RenderEndTag();

                    writer.RenderEndTag();
                }

                // Closing order is the list, then the stages container, then, after the right
                // scroller, the weStages div and the first cell.
                writer.RenderEndTag();

                writer.RenderEndTag();

                RenderRightScroller(writer, SelleZo.Sequence.Globalization.GlobalizationInfo.Current.IsLeftToRight);

                writer.RenderEndTag();

                writer.RenderEndTag();

                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                // These attributes are added after the cell has begun, so the classes go on the
                // div inside the second cell, not on the td.
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "weStagesSlider weStagesSlideUp");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                writer.RenderEndTag();
                writer.RenderEndTag();

                writer.RenderEndTag();

                writer.RenderEndTag();
            }
        }

        /// <summary>
        /// Writes the image placed before the stage list. It acts as the previous-stages scroller
        /// in left-to-right text and as the next-stages scroller in right-to-left text, with its
        /// class and localized title chosen to match.
        /// </summary>
        void RenderLeftScroller(HtmlTextWriter writer, bool ltr)
        {
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            writer.AddAttribute(HtmlTextWriterAttribute.Class, ltr ? "weStagesPrevScroll" : "weStagesNextScroll");
            writer.AddAttribute(HtmlTextWriterAttribute.Title, ltr ? Rs.GetString("ViewPreviousStages") : Rs.GetString("ViewNextStages"));
            writer.AddAttribute(HtmlTextWriterAttribute.Src, ImagesLocaltion + "left.png");
            writer.RenderBeginTag("img");
            writer.RenderEndTag();
        }

        /// <summary>
        /// Mirror of RenderLeftScroller for the image after the list: next-stages in left-to-right
        /// text, previous-stages in right-to-left text.
        /// </summary>
        void RenderRightScroller(HtmlTextWriter writer, bool ltr)
        {
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            writer.AddAttribute(HtmlTextWriterAttribute.Class, ltr ? "weStagesNextScroll" : "weStagesPrevScroll");
            writer.AddAttribute(HtmlTextWriterAttribute.Src, ImagesLocaltion + "right.png");
            writer.AddAttribute(HtmlTextWriterAttribute.Title, ltr ? Rs.GetString("ViewNextStages") : Rs.GetString("ViewPreviousStages"));

            writer.RenderBeginTag("img");
            writer.RenderEndTag();
        }
    }
}
