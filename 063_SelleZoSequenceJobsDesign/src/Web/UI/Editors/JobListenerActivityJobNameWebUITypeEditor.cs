/*
 * Property grid editor for a job listener activity's job name. The value control is an item that
 * opens a window. That window's options are built from the activity being edited and from the item
 * itself. Before each render the item shows the activity's current JobName as its text.
 */
using System;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Jobs.Design.Model;
using SelleZo.Sequence.Jobs.Design.Web.UI;
using SelleZo.Sequence.Jobs.Activities;

namespace SelleZo.Sequence.Jobs.Design.Web.UI.Editors
{
    public class JobListenerActivityJobNameWebUITypeEditor : WebUITypeEditor
    {
        #region Overrides

        public override object CreateValueControl(System.ComponentModel.ITypeDescriptorContext context)
        {
            return new JobNamePropertyGridWindowOpenItem(context);
        }

        #endregion  

        #region Job Name Wizard PropertyGridItem

        private class JobNamePropertyGridWindowOpenItem : PropertyGridWindowOpenItem
        {
            public JobNamePropertyGridWindowOpenItem(System.ComponentModel.ITypeDescriptorContext context)
                : base(context)
            {
                // context.Instance is the object being edited in the grid; it is cast to Activity
                // here, and in OnPreRender it is read as JobListenerActivity.
                this.OpenWindowOptions = new JobListenerActivityJobNameWizardOptions((SelleZo.Sequence.Activity)context.Instance, this);
            }

            protected override void OnPreRender(EventArgs e)
            {

                JobListenerActivity activity = base.Instance as JobListenerActivity;
                // The text is read from the activity again on every PreRender, so a name changed
                // through the window shows on the next render. It is set before base.OnPreRender
                // so that the base rendering sees it.
                base.Text = activity.JobName;
                base.OnPreRender(e);
            }
        }

        #endregion      
    }
}
