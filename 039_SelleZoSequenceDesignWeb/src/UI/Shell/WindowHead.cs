/*
 * Renders its child content when no window name is set, or when ApplicationWindow.GetWindow finds
 * that window in Content render mode; otherwise it hides itself.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace SelleZo.Sequence.Design.Web.UI.Shell
{
	public class WindowHead : Control
	{
		private string associatedWindowName;

		public WindowHead()
		{
		}

		#region Properties
		public string AssociatedWindowName
		{
			get
			{
				return this.associatedWindowName;
			}
			set
			{
				this.associatedWindowName = value;
			}
		}
		#endregion

		#region Overrides
		protected override void Render(HtmlTextWriter writer)
		{
			if(!string.IsNullOrEmpty(this.AssociatedWindowName))
			{
				Window window = ApplicationWindow.GetWindow(this.AssociatedWindowName);
				// A named window that exists but renders as a frame also hides the head.
				if(window == null || window.RenderMode != WindowRenderMode.Content)
				{
					// No associated content window found, hide this head.
					this.Visible = false;
					return;
				}
			}

			base.Render(writer);
		}
		#endregion
	}
}
