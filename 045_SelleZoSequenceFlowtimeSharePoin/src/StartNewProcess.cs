/*
 * A web part that shows NewProcessControl for starting a process. It stores a user-personalized
 * category id, which StartNewProcessEditor edits. OnPreRender passes that id to the control.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Flowtime.SharePoint.Editors;
using SelleZo.Sequence.Flowtime.Controls;

namespace SelleZo.Sequence.Flowtime.SharePoint
{
    [ToolboxItemAttribute(false)]
    public class StartNewProcess : BaseWebPart<NewProcessControl>
    {
        /// <summary>
        /// The category id stays Guid.Empty until it is personalized.
        /// </summary>
        private Guid categoryId;
        
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public Guid CategoryId
        {
            get { return categoryId; }
            set { categoryId = value; }
        }

        public override NewProcessControl GetControl()
        {
            return this.Page.LoadControl(ControlTemplatesUrl + "NewProcessControl.ascx") as NewProcessControl;
        }

        /// <summary>
        /// The category is copied only when the .ascx template loaded as a NewProcessControl.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);            
            
            if (Control != null)
            {
                Control.Category = CategoryId;
            }
        }

        protected override List<EditorPart> GetEditors()
        {
            return new List<EditorPart>() { new StartNewProcessEditor() };
        }
    }
}
