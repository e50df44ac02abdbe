using System;
using System.IO;
using System.Linq;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Asp;
using SelleZo.Sequence.Forms.Design.Html;
using SelleZo.Sequence.Forms.Web.Hosting;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The form designer (047): a form document edited as the document designer edits it (content
	/// added beside or inside an element, an element's attributes set through its designer's
	/// component); the markup it gives is the form template the forms runtime (046) serves.
	/// Mono's WebFormsRootDesigner throws NotImplementedException from Initialize, so the
	/// design surface's root designer itself can't be loaded here.
	/// </summary>
	public class FormDesignerTests
	{
		[Fact]
		public void FormDesignedInTheDesignerIsTheTemplateTheFormsRuntimeServes()
		{
			IFormDocument document = AspDocument.Load("/SequenceForms/Form.ascx", "<%@ Control Language=\"C#\" %>\r\n<div class=\"form\"></div>\r\n", null);
			var div = document.Elements.Single(e => e.IsElement && e.TagName == "div");

			var added = document.AddFormElementContent("<table><tr><td>Name</td></tr></table>", div, FormElementLocation.LastChild).ToList();
			var table = added.Single(e => e.IsElement && e.TagName == "table");

			var designer = (HtmlElementDesigner)HtmlElementDesignerFactory.CreateHtmlElementDesigner(table, null);
			designer.Initialize(new FormDocumentDesigner());
			Assert.IsType<TableHtmlElementDesigner>(designer);
			designer.HtmlElement.Class = "grid";
			designer.HtmlElement.Title = "";

			var template = new AspMarkupFormViewTemplate { Markup = document.ToString() };

			Assert.Equal("<%@ Control Language=\"C#\" %>|<div class=\"form\">|<table class=\"grid\"><tr><td>Name</td></tr></table>|</div>|",
				string.Join("|", template.Markup.Split('\n').Select(l => l.Trim())));
			using (var reader = new StreamReader(new AspMarkupFormVirtualFile(template, "/SequenceForms/Form.ascx").Open()))
			{
				Assert.Equal(template.Markup, reader.ReadToEnd());
			}
		}
	}
}
