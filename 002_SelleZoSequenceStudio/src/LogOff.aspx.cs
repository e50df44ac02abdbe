/*
 * Renders the sign-out page. During PreRender it sets the title and message from the global
 * "SessionLogout" resource, then signs out through AuthenticationManager. During PreRenderComplete
 * it adds a stylesheet link to the head for each entry in styleSheets.
 */
namespace SelleZo.Sequence.Studio
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;

	using SelleZo.Sequence.Web;
	using SelleZo.Sequence.Web.Utility;
	using SelleZo.Sequence.Runtime;

	public class LogOff : Page
	{
		protected HtmlGenericControl Message;

		/// <summary>
		/// Each path is passed through UrlUtility.GetFingerprint when its link is created.
		/// </summary>
		private readonly IList<string> styleSheets = new List<string>()
													{
														PathUtil.ThemePath + "Flowtime/Portal.css"
													};

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			var rm = WorkflowRuntime.Engine.GetService<IResourceManagerProvider>().GetGlobalResourceManager();

			var title = rm.GetString("SessionLogout");

			this.Title = title;
			this.Message.InnerText = title;

			AuthenticationManager.Logout();
		}

		protected override void OnPreRenderComplete(EventArgs e)
		{
			base.OnPreRenderComplete(e);

			for (int i = 0; i < this.styleSheets.Count; i++)
			{
				this.RegisterStyleSheet(this.styleSheets[i]);
			}
		}

		private void RegisterStyleSheet(string path)
		{
			RegisterStyleSheet(path, string.Empty);
		}

		private void RegisterStyleSheet(string path, string id)
		{
			// Without a server-side head, nothing is added. An empty id, as the one-argument
			// overload passes, always adds the link.
			if (this.Page.Header != null)
			{
				// if set register only the first occurence
				if (string.IsNullOrEmpty(id) || this.Page.Header.Controls.OfType<HtmlLink>().Any(l => l.ID == id) == false)
				{
					HtmlLink link = new HtmlLink();
					link.ID = id;
					link.Attributes.Add("href", UrlUtility.GetFingerprint(path));
					link.Attributes.Add("type", "text/css");
					link.Attributes.Add("rel", "stylesheet");

					this.Page.Header.Controls.Add(link);
				}
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion
	}
}
