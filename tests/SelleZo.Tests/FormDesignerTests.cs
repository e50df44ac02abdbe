/*
 * Drives the form designer and its neighbours through separate xUnit facts. A form document is
 * loaded from control markup, edited through the document and an element designer, and its markup
 * is handed to a form view template and the virtual file that serves it. OrdersModel builds a
 * fresh entity model on each call. One fact generates a query's default form from that model, and
 * another validates a data source's query name against it. The last facts check nested option
 * change names and the lookup of a generator template by its id.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Asp;
using SelleZo.Sequence.Forms.Design.Html;
using SelleZo.Sequence.Forms.Design.UIGeneration;
using SelleZo.Sequence.Data.Modeling.Design;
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
			// The control directive and the CRLF line ends are kept so the final comparison can
			// show that the directive line survives and that the table lands inside the div.
			IFormDocument document = AspDocument.Load("/SequenceForms/Form.ascx", "<%@ Control Language=\"C#\" %>\r\n<div class=\"form\"></div>\r\n", null);
			// Single fails the test here if the markup yields no div or several, so the edits
			// never land on the wrong node.
			var div = document.Elements.Single(e => e.IsElement && e.TagName == "div");

			// LastChild places the table as the div's last child; ToList keeps the returned
			// elements so the table can be picked out of them.
			var added = document.AddFormElementContent("<table><tr><td>Name</td></tr></table>", div, FormElementLocation.LastChild).ToList();
			var table = added.Single(e => e.IsElement && e.TagName == "table");

			// The factory chooses the designer from the element; the IsType assertion below shows
			// that a table gets the table-specific designer.
			var designer = (HtmlElementDesigner)HtmlElementDesignerFactory.CreateHtmlElementDesigner(table, null);
			// The designer is initialized with a document designer before its HtmlElement is
			// touched.
			designer.Initialize(new FormDocumentDesigner());
			Assert.IsType<TableHtmlElementDesigner>(designer);
			// A class set through the designer's component is written into the document's markup,
			// giving class="grid" in the expected string.
			designer.HtmlElement.Class = "grid";
			designer.HtmlElement.Title = "";

			var template = new AspMarkupFormViewTemplate { Markup = document.ToString() };

			// Each line is trimmed before joining, so indentation and the CR left by CRLF don't
			// matter; the trailing "|" is the empty piece after the final newline.
			Assert.Equal("<%@ Control Language=\"C#\" %>|<div class=\"form\">|<table class=\"grid\"><tr><td>Name</td></tr></table>|</div>|",
				string.Join("|", template.Markup.Split('\n').Select(l => l.Trim())));
			// The virtual file opened at the form's path must stream exactly the template's
			// markup, which is what the runtime serves.
			using (var reader = new StreamReader(new AspMarkupFormVirtualFile(template, "/SequenceForms/Form.ascx").Open()))
			{
				Assert.Equal(template.Markup, reader.ReadToEnd());
			}
		}

		[Fact]
		public void ControlHoldingASelfClosingControlOfTheSameNameLoads()
		{
			// The inner Panel has the outer one's tag name but closes itself; the outer control
			// must still end at its own closing tag, leaving the paragraph after it as a separate
			// element.
			IFormDocument document = AspDocument.Load("/SequenceForms/Form.ascx", "<asp:Panel runat=\"server\" ID=\"outer\">\r\n<asp:Panel runat=\"server\" ID=\"inner\" />\r\n</asp:Panel>\r\n<p>x</p>\r\n", null);

			// Single shows that only the outer panel is listed as a control, with the inner one
			// kept verbatim inside its content.
			var control = document.Elements.Single(e => e.IsControl);
			Assert.Equal("<asp:Panel runat=\"server\" ID=\"outer\">\r\n<asp:Panel runat=\"server\" ID=\"inner\" />\r\n</asp:Panel>", control.Content);
			Assert.Single(document.Elements, e => e.IsElement && e.TagName == "p");
		}

		/// <summary>
		/// Builds a model with one table data source, an entity type keyed by an Int32 Id with a
		/// String Customer, and a query named Orders over it; each call returns a new instance, so
		/// facts never share edits.
		/// </summary>
		static EntityDataModel OrdersModel()
		{
			var model = new EntityDataModel();
			model.EntityModelFragment =
				"<EntityModelFragment Version=\"1.0\" xmlns=\"http://pmnsoft.com/sequence/2010/11/data/modeling\">" +
				"<EntityContainer Namespace=\"ref:Self\">" +
				"<EntityDataSource Name=\"Orders\" TypeKind=\"Table\" />" +
				"<EntityType Name=\"OrderItem\" DataSource=\"Orders\">" +
				"<EntityProperty Name=\"Id\" DataSourceName=\"fldId\" TypeKind=\"Int32\" IsPrimaryKey=\"true\" />" +
				"<EntityProperty Name=\"Customer\" DataSourceName=\"fldCustomer\" TypeKind=\"String\" />" +
				"</EntityType>" +
				"<EntityQuery Name=\"Orders\" ElementType=\"OrderItem\" DataSource=\"Orders\" TypeKind=\"Table\" />" +
				"</EntityContainer>" +
				"</EntityModelFragment>";
			return model;
		}

		/// <summary>
		/// The form UI generation (048) found by name through 047's factory: a query's default form
		/// is generated as the designer generates it, a form over a data source of the query with a
		/// labelled, bound control for each of its columns.
		/// </summary>
		[Fact]
		public void QueryOfTheDataModelGeneratesItsDefaultForm()
		{
			// The UI generation inspector is passed to the factory so that queries carry the
			// generator info read below.
			var factory = new DesigntimeEntityModelFactory(OrdersModel(), new IDesigntimeEntityModelInspector[] { new UIGenerationEntityModelInspector() }, new ServiceContainer());
			// The provider is looked up by its name, and the query by the name declared in
			// OrdersModel.
			QueryUIBuilder query = ModelUIBuilder.Create(factory, UIGenerationMetadataProviderFactory.GetProvider("V8")).GetQuery("Orders");

			// A new naming container is used, so the generated control IDs depend only on this
			// query.
			string markup = query.GeneratorInfo.CreateGenerator().Generate(new UIGenerationContext(new UIGenerationNamingContainer(), query, new ServiceContainer()));

			Assert.Equal("Responsive Read-only Form", query.GeneratorInfo.DisplayName);
			// The expected IDs follow the query name (Orders gives OrdersForm and
			// OrdersDataSource), and DataKeyNames comes from the property marked as primary key.
			Assert.Contains("<sq8:Form runat=\"server\" ID=\"OrdersForm\" DataKeyNames=\"Id\" DataSourceID=\"OrdersDataSource\" RenderMode=\"PlaceHolder\">", markup);
			Assert.Contains("<sq8:Label runat=\"server\" Text=\"Customer\" />", markup);
			// The Customer column yields a label and a bindable control tied to it by DataField;
			// the read-only generator adds no submit button.
			Assert.Contains("<sq:BindableControl runat=\"server\" TargetControlID=\"Customer\" DataField=\"Customer\">", markup);
			Assert.DoesNotContain("Submit", markup);
		}

		[Fact]
		public void DesignedDataSourceMustNameAQueryOfTheFormsDataModel()
		{
			var model = OrdersModel();
			var dataSource = new SelleZo.Sequence.Forms.Web.UI.Controls.DataSource { ID = "OrdersSource", QueryName = "Orders" };
			var context = new ValidationContext(new ServiceContainer());
			// The validator reads the form's model from this state key to look up query names.
			context.State["FormDataModel"] = model;

			// Orders is a query of the model, so no error is raised.
			Validator.GetValidator(dataSource, context.Provider).Validate(context);
			Assert.Empty(context.Errors);

			dataSource.QueryName = "Invoices";
			// The same context is reused, and errors accumulate on it; because the first pass
			// added none, Single counts only the error for the unknown query.
			Validator.GetValidator(dataSource, context.Provider).Validate(context);
			var error = (ValidationError)Assert.Single(context.Errors);
			Assert.Equal("The query 'Invoices' doesn't existe within the 'OrdersSource' control.", error.ErrorText);
			Assert.Equal(ValidationErrorLevel.Error, error.Level);
		}

		[Fact]
		public void ChangedMarkupSettingIsReportedByTheDesignerOptions()
		{
			var options = new FormDesignerOptions();
			options.MarkupOptions = new FormDesignerMarkupOptions();
			var changed = new System.Collections.Generic.List<string>();
			// The handler is attached after MarkupOptions is assigned, so only the nested change
			// is recorded.
			options.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

			options.MarkupOptions.FontSize = 12;
			// A change inside the nested options is reported once, under the dotted path of the
			// outer and inner property names.
			Assert.Equal(new[] { "MarkupOptions.FontSize" }, changed);
		}

		[Fact]
		public void LinkButtonGeneratorIsFoundByItsOwnId()
		{
			var provider = UIGenerationMetadataProviderFactory.GetProvider("V8");
			var linkButton = new SelleZo.Sequence.Forms.Design.UIGeneration.Templates.LinkButtonTemplateInfo();
			// The template info's own Id is the lookup key, and the provider must return an
			// instance of that same type.
			Assert.IsType<SelleZo.Sequence.Forms.Design.UIGeneration.Templates.LinkButtonTemplateInfo>(provider.GetPropertyGenerator(linkButton.Id));
		}
	}
}
