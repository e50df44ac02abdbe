/*
 * Holds the frame page for editing a view's ASP.NET markup and the document loader that reads and
 * writes that markup. FormMarkupFrame emits a script block defining two objects: userOptions,
 * which holds the saved markup designer options or defaults, and extraOptions, which holds the
 * snippet service URLs for the requested compatibility plus the read-only flag.
 * AspMarkupFormDesignerLoader hands out the view's Markup as a reader. Its writer stores the
 * buffered text back into the view only when disposed. Both the reader and the writer refresh the
 * cached virtual path from the forms runtime.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.Shell;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Configuration.Caching.Design;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup
{
	public partial class FormMarkupFrame : ComponentPage<IFormViewTemplate>
	{
		protected global::System.Web.UI.WebControls.Literal UserOptionsLiteral;

		private string Compatibility
		{
			get
			{
				var compatibility = Request.QueryString["compatibility"];
				// A missing or empty compatibility value falls back to "V7", and this value
				// selects the snippet URLs.
				return string.IsNullOrEmpty(compatibility) ? "V7" : compatibility;
			}
		}

		private bool IsReadOnly
		{
			get
			{
				bool isReadOnly;
				// A missing or unparsable value leaves isReadOnly false, so the editor stays
				// writable unless the query says true.
				bool.TryParse(Request.QueryString["isReadOnly"], out isReadOnly);
				return isReadOnly;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			EnsureComponent();

			// Null markup options are replaced by a default FormDesignerMarkupOptions, so
			// userOptions is never emitted as null.
			var designerOptions = new SelleZo.Sequence.UXStudio.DesignerOption.FormDesignerOptionServiceAccessor().Options.MarkupOptions ?? new FormDesignerMarkupOptions();

			//Output the Designer options
			var sb = new System.Text.StringBuilder();
			sb.AppendLine("<script type=\"text/javascript\">");

			var jss = new System.Web.Script.Serialization.JavaScriptSerializer();
			sb.AppendLine("var userOptions = " + jss.Serialize(designerOptions) + ";");

			var extraOptions = new Dictionary<string, object>();
			var compatibility = Compatibility;
			extraOptions["SnippetsHttpHandlerUrl"] = Views.AspMarkup.Services.AspMarkupSnippetListService.GetSnippetsHttpHandlerUrl(compatibility);
			extraOptions["SelectSnippetUrl"] = Views.AspMarkup.Services.AspMarkupSnippetListService.GetSelectSnippetUrl(compatibility);
			extraOptions["isReadOnly"] = IsReadOnly;
			jss = new System.Web.Script.Serialization.JavaScriptSerializer();
			sb.AppendLine("var extraOptions = " + jss.Serialize(extraOptions) + ";");
			sb.AppendLine("</script>");
			UserOptionsLiteral.Text = sb.ToString();
			base.OnPreRender(e);
		}
		protected override bool IsAccessAllowed()
		{
			return base.IsLoggedIn();
		}
	}

	internal sealed class AspMarkupFormDesignerLoader : FormDocumentLoader
	{
		private string virtualPath;

		internal AspMarkupFormDesignerLoader()
		{ }

		public override string VirtualPath
		{
			get
			{
				// Computed lazily on first access and cached; GetReader and disposal of the writer
				// overwrite the cached value.
				EnsureVirtualPath();
				return virtualPath;
			}
		}

		protected override System.IO.TextReader GetReader()
		{
			var host = new ComponentDesignerHost(DesignerHost);
			var view = (AspMarkupFormViewTemplate)host.Designer.Component;

			EnsureVirtualPath(view);

			return new System.IO.StringReader(view.Markup);
		}

		protected override System.IO.TextWriter GetWriter()
		{
			var host = new ComponentDesignerHost(DesignerHost);
			return new AspMarkupTextWriter(this, host);
		}

		private class AspMarkupTextWriter : System.IO.StringWriter
		{
			private AspMarkupFormDesignerLoader loader;
			private ComponentDesignerHost host;

			private bool disposed;

			private readonly Sequence.ComponentModel.IComponentEditContext ctx;
			private readonly AspMarkupFormViewTemplate view;

			public AspMarkupTextWriter(AspMarkupFormDesignerLoader loader, ComponentDesignerHost host)
			{
				this.loader = loader;
				this.host = host;

				disposed = false;
				// The edit context is held from construction until disposal, so the writer must be
				// disposed for the markup to be saved and the context released.
				ctx = this.host.RequestEditContext<AspMarkupFormViewTemplate>(out view);
			}

			protected override void Dispose(bool disposing)
			{
				// The disposed flag turns a second Dispose into a no-op. It is set in finally, so
				// a failing SubmitChanges is not retried on a later Dispose, and the context is
				// still disposed.
				if(disposing && !disposed)
				{
					try
					{
						if(view != null)
						{
							view.Markup = GetStringBuilder().ToString();
							ctx.SubmitChanges();
							loader.EnsureVirtualPath(view);
						}
					}
					finally
					{
						disposed = true;
						if(ctx != null)
						{
							ctx.Dispose();
						}
					}
				}
				base.Dispose(disposing);
			}
		}

		private void EnsureVirtualPath()
		{
			if(virtualPath == null)
			{
				var host = new ComponentDesignerHost(null, DesignerHost);
				var view = (AspMarkupFormViewTemplate)host.Designer.Component;

				EnsureVirtualPath(view);
			}
		}

		private void EnsureVirtualPath(AspMarkupFormViewTemplate view)
		{
			string virtualPath = null;
			var formsProvider = SelleZo.Sequence.Forms.Web.AspFormsRuntime.VirtualPathProvider;

			if(formsProvider != null)
			{
				virtualPath = formsProvider.GetFileVirtualPath(view);
			}

			if(string.IsNullOrEmpty(virtualPath))
			{
				// Used when no forms provider is available or it returns no path, so VirtualPath
				// never returns null or empty.
				virtualPath = "foo.ascx";
			}

			this.virtualPath = virtualPath;
		}
	}
}
