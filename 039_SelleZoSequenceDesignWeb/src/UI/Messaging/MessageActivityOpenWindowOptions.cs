/*
 * Builds the popup settings for the message wizard of one activity. The page address carries the
 * workflow id and the activity id, and the window is a centered 800 by 600 pixel popup with no
 * browser bars that can scroll and resize.
 */
using System;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
	[Serializable]
	public class MessageActivityOpenWindowOptions : OpenWindowOptions
	{
		public MessageActivityOpenWindowOptions(Activity activity, System.Web.UI.Control owner)
			: this(activity, owner, string.Empty)
		{
        }

		internal MessageActivityOpenWindowOptions(Activity activity, System.Web.UI.Control owner, string query)
			: base(owner, query)
		{
			// activity and its Workflow are dereferenced here, so neither may be null.
			this.Url = string.Format("~/Web/UI/Messaging/MessageWizard.aspx?workflowId={0}&activityId={1}", activity.Workflow.Id, activity.Id);

			this.Width = System.Web.UI.WebControls.Unit.Pixel(800);
			this.Height = System.Web.UI.WebControls.Unit.Pixel(600);
			this.Center = true;
			this.ShowToolBar = false;
			this.ShowLocation = false;
			this.ShowDirectories = false;
			this.ShowStatusBar = false;
			this.Scrollable = true;
			this.Resizable = true;
			this.CopyHistory = false;
			this.CancelPostBack = true;
		}
	}
}
