/*
 * A user control that keeps culture, URL and text-direction settings in view state and adds
 * stylesheet links to its page. RegisterStyleSheet passes each theme or shared stylesheet path to
 * AddStyleSheet, which skips URLs already seen in a per-request set held in Page.Items and appends
 * an HtmlLink to the page head. The time zone offset is read from the workflow engine exposed by
 * WorkflowRuntime.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.AspNet.Core.Utility;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Utility;


namespace SelleZo.Sequence.Flowtime.Controls
{
	public class FlowtimeControl : UserControl, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		public virtual string Culture
		{
			// The current thread culture name is passed as the default value, so an unset value
			// follows the request culture.
			get { return this.ViewState.Get<string>("Culture", CultureInfo.CurrentCulture.Name); }
			set { this.ViewState.Set("Culture", value); }
		}

		public virtual string UICulture
		{
			get { return this.ViewState.Get<string>("UICulture", CultureInfo.CurrentUICulture.Name); }
			set { this.ViewState.Set("UICulture", value); }
		}

		public virtual string ServerRelativeUrl
		{
			get
			{
				// The application path gets a trailing slash, e.g. "/app" becomes "/app/", while
				// "/" is left as is.
				var path = HttpContext.Current.Request.ApplicationPath;
				if (!path.EndsWith(@"/"))
					path = System.Web.VirtualPathUtility.AppendTrailingSlash(path);

				return this.ViewState.Get("ServerRelativeUrl", path);
			}
			set { this.ViewState.Set("ServerRelativeUrl", value); }
		}

		public virtual string SiteUrl
		{
			get { return this.ViewState.Get<string>("SiteUrl", String.Empty); }
			set { this.ViewState.Set("SiteUrl", value); }
		}

		public virtual bool Ltr
		{
			// Defaults to left-to-right unless the current culture's text is right-to-left.
			get { return this.ViewState.Get<bool>("Ltr", !CultureInfo.CurrentCulture.TextInfo.IsRightToLeft); }
			set { this.ViewState.Set("Ltr", value); }
		}

		protected virtual string Theme
		{
			get { return Page.ResolveClientUrl(PathUtil.ThemePath); }
		}

		HashSet<string> RegisteredLinks
		{
			get
			{
				// Keeping the set in Page.Items means every control on the same request shares it,
				// so each URL is linked once per page, ignoring case.
				var value = (HashSet<string>) Page.Items["Page"];
				if (value == null)
					Page.Items["Page"] = value = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				return value;
			}
		}

		protected virtual double TimeZoneOffset
		{
			// Offset in minutes, e.g. +05:30 gives 330; BaseUtcOffset leaves out daylight saving.
			get { return Engine.GetEngineTimeZone().BaseUtcOffset.TotalMinutes; }
		}

		protected IWorkflowEngine Engine
		{
			get { return WorkflowRuntime.Engine; }
		}

		protected void AddStyleSheet(string url)
		{
			if (Page == null)
				throw new ArgumentNullException("Page");

			if (RegisteredLinks.Contains(url))
				return;

			// The URL is recorded before the link is built, so repeat calls return early above.
			RegisteredLinks.Add(url);

			var link = new HtmlLink();
			link.Attributes.Add("href", UrlUtility.GetFingerprint(Page.ResolveClientUrl(url)));
			link.Attributes.Add("type", @"text/css");
			link.Attributes.Add("rel", "stylesheet");

			var head = Page.Header;
			// Without a server-side head, the link goes into the page's own control collection.
			if (head != null)
				head.Controls.Add(link);
			else
				Page.Controls.Add(link);
		}

		protected virtual void RegisterStyleSheet()
		{
			AddStyleSheet(PathUtil.SharedResourcesVirtualPath + "Themes/Common/Kendo/kendo.css");
			AddStyleSheet(Theme + "Flowtime/kendo.custom.css");
			AddStyleSheet(Theme + "Flowtime/flowtime.css");

			// The right-to-left sheets are added after the base sheets so that they load later in
			// the page.
			if (!Ltr)
			{
				AddStyleSheet(Theme + "Flowtime/default.rtl.css");
				AddStyleSheet(PathUtil.SharedResourcesVirtualPath + "Themes/Common/Kendo/kendo.rtl.css");
			}
		}
	}
}
