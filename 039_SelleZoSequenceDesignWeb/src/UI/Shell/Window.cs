using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Shell
{
    /// <summary>
    /// Represents a visual tool or tab window.
    /// </summary>
	public abstract class Window : Control
	{
		/// <summary>
		/// Guards against recursion: RenderContent in a derived class calls back into Render
		/// through base.Render, which must render the children instead of starting over.
		/// </summary>
		private bool inRender = false;

        /// <summary>
        /// Representes the head.
        /// </summary>
		private string head = null;

        /// <summary>
        /// Represents the render mode.
        /// </summary>
		private WindowRenderMode renderMode;

		private ApplicationWindow app;

		/// <summary>
		/// Created on first use so SaveViewState can skip it when no width or height was ever set.
		/// </summary>
		private Style frameStyle;

		/// <summary>
		/// Initializes a new instance of the <see cref="Window"/> class.
		/// </summary>
		/// <remarks>
		/// When you instantiate a <see cref="Window"/> object, 
		/// you must call the <see cref="ApplicationWindow.OpenTabWindow"/> or <see cref="ApplicationWindow.OpenToolWindow"/>
		/// method before you call any methods of the object.
		/// </remarks>
		protected Window()
		{
		}



		#region Properties

		/// <summary>
		/// Gets or sets the internal name of the window.
		/// </summary>
		/// <value>
		/// A <see cref="String"/> that contains the name of the window. 
		/// </value>
		/// <remarks>
		/// This property is set to the ID by default.
		/// </remarks>
		public virtual string Name
		{
			// Name and ID share one storage, so renaming a window also changes its control ID.
			get { return this.ID; }
			set { this.ID = value; }
		}

		/// <summary>
		/// Gets or sets the ID of the control.  This property typically uniquely identifies the window.
		/// </summary>
		/// <value>
		/// A <see cref="String"/> that contains the ID of the window. 
		/// </value>
		[ Browsable(false) ]
		public override string ID
		{
			get { return base.ID; }
			set { base.ID = value; }
		}

		/// <summary>
		/// Gets or sets the title of the window as it will appear on the display.
		/// </summary>
		/// <value>
		/// A <see cref="String"/> that contains the title of the window. 
		/// </value>
		public string Title 
		{
			get { return ViewState["Title"] as string; }
			set { ViewState["Title"] = value; }
		}

		/// <summary>
		/// Gets or sets the tooltip (description) of the window. If the value is null or empty, 
		/// the title will be displayed as the tooltip.
		/// </summary>
		/// <value>
		/// A <see cref="String"/> that contains the tooltip of the window. 
		/// </value>
		public string Tooltip 
		{
			get { return ViewState["Tooltip"] as string; }
			set { ViewState["Tooltip"] = value; }
		}

		/// <summary>
		/// Gets or sets the visible width of the window.
		/// </summary>
		/// <value>
		/// An <see cref="Unit"/> that represents the window width. The default is <see cref="Unit.Empty"/>.
		/// </value>
		public Unit Width
		{
			get { return this.FrameStyle.Width; }
			set { this.FrameStyle.Width = value; }
		}

		/// <summary>
		/// Gets or sets the visible height of the window.
		/// </summary>
		/// <value>
		/// An <see cref="Unit"/> that represents the window height. The default is <see cref="Unit.Empty"/>.
		/// </value>
		public Unit Height
		{
			get { return this.FrameStyle.Height; }
			set { this.FrameStyle.Height = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether scroll bars appear on the window.
		/// </summary>
		/// <value>
		/// true if scroll bars appear on the window; otherwise, false. The default value is false.
		/// </value>
		public bool Scrolling
		{
			get { 
				object scrolling = ViewState["Scrolling"];
				// A missing entry means no scroll bars.
				return (scrolling == null) ? false : (bool)scrolling;
			}
			set { ViewState["Scrolling"] = value; }
		}

		/// <summary>
		/// Gets or sets an URL that specifies the window's contents.
		/// </summary>
		/// <value>
		/// A <see cref="String"/> that contains the URL of the window's contents. 
		/// The default is <c>Empty</c>.
		/// </value>
		public virtual string Url
		{
			// Never returns null, so callers may test Length directly.
			get { return ViewState["Url"] as string ?? string.Empty; }
			set { ViewState["Url"] = value; }
		}

		/// <summary>
		/// Gets or sets an inline style element for the frame rendered for this window.
		/// </summary>
		/// <value>
		/// A <see cref="String"/> that represents an inline style element for 
		/// the frame rendered for this window. The default value is <c>Empty</c>.
		/// </value>
		public virtual string FrameInlineStyle
		{
			get { return ViewState["FrameInlineStyle"] as string ?? string.Empty; }
			set { ViewState["FrameInlineStyle"] = value; }
		}

		/// <summary>
		/// Gets or sets the HTML block that is rendered in the content's HTML <see cref="Head"/> element.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public string Head
		{
			get { return this.head; }
			set { this.head = value; }
		}

		/// <summary>
		/// Gets the render mode of the window.
		/// </summary>
		/// <value>
		/// A <see cref="WindowRenderMode"/> enumeration value specifying how this window 
		/// will be rendered.
		/// </value>
		internal WindowRenderMode RenderMode
		{
			get { return this.renderMode; }
		}

		/// <summary>
		/// Gets the application to which this window belongs.
		/// </summary>
		/// <value>
		/// An <see cref="ApplicationWindow"/> that represents the application for this window.
		/// </value>
        internal ApplicationWindow Application
		{
			get { return this.app; }
		}

		/// <summary>
		/// Gets the <see cref="Style"/> for this <see cref="Window"/> that represents the ID/name attributes.
		/// </summary>
		/// <value>
		/// A Style that represents the ID/name attributes. The default value is <c>null</c>.
		/// </value>
		private Style FrameStyle
		{
			get
			{
				if(this.frameStyle == null)
				{
					this.frameStyle = new Style();
					// A style created after tracking began must track too, or its changes would
					// not reach view state.
					if(this.IsTrackingViewState)
					{
						((IStateManager) this.frameStyle).TrackViewState();
					}
				}
				return this.frameStyle;
			}
		}
		#endregion

		internal void ResetChildControlsCreated()
		{
			if(this.ChildControlsCreated)
			{
				this.ChildControlsCreated = false;
			}
		}

		internal virtual void SetApplication(ApplicationWindow app)
		{
			this.app = app;
		}

        /// <summary>
        /// Sets the render mode.
        /// </summary>
        /// <param name="renderMode">The render mode.</param>
		internal virtual void SetRenderMode(WindowRenderMode renderMode)
		{
			this.renderMode = renderMode;

			// The head block is only emitted for a window rendering its content, or for the
			// application's frame window.
			if(this.renderMode == WindowRenderMode.Content ||
				this.app.Frame == (Control) this)
			{
				// Pages without a server-side head element get no head block at all.
				if(!string.IsNullOrEmpty(this.head) && this.Page != null && this.Page.Header != null)
				{
					this.Page.Header.Controls.Add(new LiteralControl(this.head));
				}
			}
		}

        /// <summary>
        /// Loads the view state of the window.
        /// </summary>
        /// <param name="savedState">The saved state.</param>
		protected override void LoadViewState(object savedState)
		{
			// The saved state is a two-item array from SaveViewState: the base state, then the
			// frame style state or null.
			if(savedState == null)
			{
				base.LoadViewState(null);
			}
			else
			{
				object[] state = (object[]) savedState;
				base.LoadViewState(state[0]);
				if(state[1] != null)
				{
					((IStateManager) FrameStyle).LoadViewState(state[1]);
				}
			}
		}

        /// <summary>
        /// Saves the state of the view.
        /// </summary>
        /// <returns>Object.</returns>
		protected override object SaveViewState()
		{
			// The order of this array must match what LoadViewState reads.
			return new object[] {
				base.SaveViewState(),
				frameStyle == null ? null : ((IStateManager) frameStyle).SaveViewState()
			};
		}

        /// <summary>
        /// Renders the window to the specified <see cref="T:System.Web.UI.HtmlTextWriter" /> object.
        /// </summary>
        /// <param name="writer">An <see cref="T:System.Web.UI.HtmlTextWriter" /> that represents the output stream to render HTML content on the client.</param>
		protected sealed override void Render(HtmlTextWriter writer)
		{
			if(this.inRender)
			{
				// Render children.
				base.Render(writer);
			}
			else
			{
				this.inRender = true;

				// Any render mode other than Content or Frame writes nothing.
				if(this.RenderMode == WindowRenderMode.Content)
				{
					RenderContent(writer);
				}
				else if(this.RenderMode == WindowRenderMode.Frame)
				{
					RenderFrame(writer);
				}
				
				// Not reset if rendering throws; the flag would then stay set for this instance.
				this.inRender = false;
			}
		}

		protected virtual void RenderContent(HtmlTextWriter writer)
		{
			base.Render(writer);
		}

		protected virtual void RenderFrame(HtmlTextWriter writer)
		{
			string frameUrl = this.Url;

			// An empty Url lets the application supply the window's address.
			if (frameUrl.Length == 0)
			{
				frameUrl = this.app.GetWindowUrl(this);
			}

			// <frame src=" ... " ...>
			writer.WriteBeginTag("frame");
			writer.WriteAttribute("src", frameUrl);
			writer.WriteAttribute("ID", this.ID);
			writer.WriteAttribute("name", this.Name);

			// style=" ... "
			string inlineStyle = string.Empty;

			// Only the frame inline style feeds the style attribute; Width and Height are not
			// written here.
			string frameInlineStyle = this.FrameInlineStyle;
			if(frameInlineStyle.Length > 0)
			{
				inlineStyle += frameInlineStyle;
			}

			writer.WriteAttribute("style", inlineStyle);

			// Derived windows add attributes here, before frameborder and scrolling.
			this.AddAttributesToFrameRender(writer);

			writer.WriteAttribute("frameborder", "0");
			writer.WriteAttribute("scrolling", this.Scrolling ? "yes" : "no");

			// The frame tag is left open with no closing tag.
			writer.Write('>');
		}

		protected virtual void AddAttributesToFrameRender(HtmlTextWriter writer)
		{
		}
	}
}
