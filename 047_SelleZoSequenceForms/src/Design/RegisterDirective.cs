/*
 * Holds the five parts of an ASP.NET Register directive, classifies the directive as a
 * custom-control or user-control registration, and writes it back out as directive text.
 */
using System;
using System.IO;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Shell;

namespace SelleZo.Sequence.Forms.Design
{
	internal sealed class RegisterDirective
	{
		string assembly;

		string ns;

		string tagPrefix;

		string tagName;

		string src;

		public RegisterDirective(string assembly, string ns, string tagPrefix, string tagName, string src)
		{
			this.assembly = assembly;
			this.ns = ns;
			this.tagPrefix = tagPrefix;
			this.tagName = tagName;
			this.src = src;
		}

		internal string Assembly {
			get { return assembly; }
		}

		public string Namespace {
			get { return ns; }
		}

		internal string TagPrefix {
			get { return tagPrefix; }
		}

		internal string TagName {
			get { return tagName; }
		}

		internal string Src {
			get { return src; }
		}

		/// <summary>
		/// A custom control needs a tag prefix with no tag name and no source, for example
		/// TagPrefix x with Namespace N; namespace and assembly are not checked.
		/// </summary>
		internal bool IsCustomControl {
			get { return !String.IsNullOrEmpty(TagPrefix) && String.IsNullOrEmpty(TagName) && String.IsNullOrEmpty(Src); }
		}

		/// <summary>
		/// A user control needs prefix, name and source all set, with neither namespace nor
		/// assembly; a directive can match neither this property nor IsCustomControl.
		/// </summary>
		internal bool IsUserControl {
			get { return !String.IsNullOrEmpty(TagPrefix) && !String.IsNullOrEmpty(TagName) && !String.IsNullOrEmpty(Src) && String.IsNullOrEmpty(Namespace) && String.IsNullOrEmpty(Assembly); }
		}

		internal string GetHtml()
		{
			TextWriter stringWriter = new StringWriter();
			WriteHtml(stringWriter);
			return stringWriter.ToString();
		}

		/// <summary>
		/// Attributes are written in a fixed order, each only when it is non-empty, and values are
		/// inserted verbatim. For example, prefix uc, name Box and src ~/Box.ascx give &lt;%@
		/// Register TagPrefix="uc" TagName="Box" Src="~/Box.ascx" %&gt;.
		/// </summary>
		internal void WriteHtml(TextWriter sw)
		{
			sw.Write("<%@ Register");
			if (!String.IsNullOrEmpty(tagPrefix))
			{
				sw.Write(" TagPrefix=\"");
				sw.Write(tagPrefix);
				sw.Write("\"");
			}
			if (!String.IsNullOrEmpty(tagName))
			{
				sw.Write(" TagName=\"");
				sw.Write(tagName);
				sw.Write("\"");
			}
			if (!String.IsNullOrEmpty(ns))
			{
				sw.Write(" Namespace=\"");
				sw.Write(ns);
				sw.Write("\"");
			}
			if (!String.IsNullOrEmpty(assembly))
			{
				sw.Write(" Assembly=\"");
				sw.Write(assembly);
				sw.Write("\"");
			}
			if (!String.IsNullOrEmpty(src))
			{
				sw.Write(" Src=\"");
				sw.Write(src);
				sw.Write("\"");
			}
			sw.Write(" %>");
		}
	}
}
