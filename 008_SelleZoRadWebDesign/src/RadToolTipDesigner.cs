using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// RadToolTip's designer class
    /// </summary>
    public class RadToolTipDesigner : ContainerControlDesigner
    {
        /// <summary>
        /// Get the RadToolTip's action list 
        /// </summary>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actionLists = new DesignerActionListCollection();

                actionLists.AddRange(base.ActionLists);
                actionLists.Add(new RadToolTipDesignerActionList(this, Component));
                return actionLists;
            }
        }

        /// <summary>
        /// Resizable designer
        /// </summary>
        public override bool AllowResize
        {
            get { return true; }
        }

        /// <summary>
        /// if true GetDesignTimeHtml() will use overridden GetDesignTimeHtml() where we check for child controls
        /// </summary>
        protected override bool UsePreviewControl
        {
            get { return true; }
        }

        /// <summary>
        /// Overridden GetDesignTimeHtml() function, here we check if the RadToolTip has no child controls and set the default message
        /// </summary>
        /// <returns>html representaion of the RadToolTip</returns>
        public override string GetDesignTimeHtml()
        {
            // Precondition: the component must be a RadToolTip. The as-cast yields null otherwise
            // and the next line would throw.
            RadToolTip toolTip = this.Component as RadToolTip;
            // An unset size falls back to 200px high by 100px wide.
            string tooltipHeight = toolTip.Height.IsEmpty ? "200px" : toolTip.Height.ToString();
            string tooltipWidth = toolTip.Width.IsEmpty ? "100px" : toolTip.Width.ToString();
            const string DesignerHTML = "<div style=\"width:{0};height:{1};\">{3}{2}</div>";
            // With no Text, a placeholder message is shown. The base HTML is placed before the
            // text inside the sized div.
            string text = toolTip.Text != string.Empty ? toolTip.Text : "Add controls or text here or set the Text server property.";
            // The invariant culture keeps the formatted markup the same regardless of the editor's
            // locale.
            return String.Format(System.Globalization.CultureInfo.InvariantCulture, DesignerHTML, tooltipWidth, tooltipHeight, text, base.GetDesignTimeHtml());
        }
    }
}
