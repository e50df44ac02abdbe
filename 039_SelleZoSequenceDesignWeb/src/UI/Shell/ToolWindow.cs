using System;


using System.Web;

using System.Web.UI;

using System.Web.UI.WebControls;




namespace SelleZo.Sequence.Design.Web.UI.Shell
{
	/// <summary>
	/// Represents a standard visual tool window in a Shell frame/page.
	/// </summary>
	/// <remarks>
	/// This is the base class for all visual tool windows in Sequence Studio.
	/// </remarks>
	[ParseChildren(true)]
	public class ToolWindow : ContentWindow
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ToolWindow"/> class.
		/// </summary>
		/// <remarks>
		/// When you instantiate a <see cref="ToolWindow"/> object, 
		/// you must call the <see cref="ApplicationWindow.OpenTabWindow"/> or <see cref="ApplicationWindow.OpenToolWindow"/>
		/// method before you call any methods of the object.
		/// </remarks>
		public ToolWindow()
		{
		}

		// The `dock' identifies the initial dock location for the tool window. 
		// This is a startup parameter and won't keep track of subsequent moves.
		/// <summary>
		/// Gets or sets a <see cref="ToolWindowDockStyle" /> that represents the dockability 
		/// of this tool window.
		/// </summary>
		/// <value>
		/// The dockability of this tool window. The default value is <c>ToolWindowDockStyle.None</c>.
		/// </value>
		public virtual ToolWindowDockStyle Dock 
		{
			get
			{
				// Without a stored value the dock falls back to None, which RenderContent treats
				// like Right.
				ToolWindowDockStyle dock = ToolWindowDockStyle.None;
				if(ViewState["Dock"] != null)
				{
					dock = (ToolWindowDockStyle)ViewState["Dock"];
				}
				return dock;
			}
			set
			{
				ViewState["Dock"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this tool window has scroll bars.
		/// </summary>
		/// <value>
		/// true if this tool window has scroll bars; otherwise, false.
		/// </value>
		public virtual bool IsScrollable 
		{
			get
			{
				// Relies on the ViewState Get extension for a missing key; unlike Dock, no
				// explicit default is chosen here.
				return ViewState.Get<bool>("IsScrollable");
			}
			set
			{
				ViewState.Set<bool>("IsScrollable", value);
			}
		}

		#region Page event handlers

		/// <summary>
		/// Handles the <see cref="Page.PreRender"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object that contains the event data.</param>
		/// <remarks>
		/// Raises the <see cref="Page.PreRender"/> event.
		/// </remarks>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// The toolbox script is only needed when the window renders its own markup, not when
			// it renders as a frame.
			if(RenderMode == WindowRenderMode.Content)
			{
				// Register client-side script block as "ToolboxScript" key
				Page.ClientScript.RegisterClientScriptInclude(typeof(Page), "ToolboxScript", Page.ResolveClientUrl("~/Web/UI/Resources/JavaScript/Shell/dteToolbox.js"));
			}
		}

		#endregion

		/// <summary>
		/// Renders the real content of this window.
		/// </summary>
		/// <param name="writer">The writer to use for rendering.</param>
		protected override void RenderContent(HtmlTextWriter writer)
		{
			string collapseButtonClass;
			// Any dock other than Left, including None, puts the collapse button on the right.
			switch (this.Dock)
			{
				case ToolWindowDockStyle.Left:
					collapseButtonClass = "dteCollapseWindowButtonLeft";
					break;
				case ToolWindowDockStyle.Right:
				default :
					collapseButtonClass = "dteCollapseWindowButtonRight";
					break;
			}

			// <DIV class="dteToolWindow" ... >
			writer.Write("<div class=\"dteToolWindow\" id=\"" + this.Name + "\">");

			// <DIV class="dteToolWindowTitleRow" ... >
			writer.Write("<div class=\"dteToolWindowTitleRow\" title=\"" + this.Tooltip + "\">");

			// <DIV class="dteCollapseWindowButton dteCollapseWindowButtonLeft" ... >
			// or
			// <DIV class="dteCollapseWindowButton dteCollapseWindowButtonRight" ... >
			writer.Write("<div class=\"dteCollapseWindowButton " + collapseButtonClass + "\"></div>");
			writer.Write("<span class=\"dteToolWindowTitleLabel\"> " + this.Title + "</span>");
			writer.Write("</div>");

			//<DIV class="dteToolWindowContentRow" ... >
			writer.Write("<div class=\"dteToolWindowContentRow\">");

			// <DIV class="dteToolWindowContent" ... >
			writer.Write("<div class=\"dteToolWindowContent\">");

			// Scrolling only adds a wrapper div; the three closing divs after the branch must stay
			// in step with the three opening divs before it.
			if (this.IsScrollable)
			{
				// <DIV class="dteScrollable" ... >
				writer.Write("<div class=\"dteScrollable\">");
				base.RenderContent(writer);
				// </DIV>
				writer.Write("</div>");
			}
			else
			{
				base.RenderContent(writer);
			}
			// </DIV>
			writer.Write("</div>");
			
			// </DIV>
			writer.Write("</div>");

			// </DIV>
			writer.Write("</div>");
		}
	}
}
