/*
 * Exercises the HTML side of forms: rendering a form instance to an XML page, and reading a posted
 * request back into the rows of a form instance. Tests build a form with NewForm, take an
 * ActivityInstance from NewActivityInstance that carries only a workflow engine, and render with
 * FormXmlDefaultView. On the read side, each test installs a fake POST as HttpContext.Current
 * through a CurrentRequest using block, and calls Fill to run HtmlFormDataAdapter over an
 * HtmlFormDataReader. The reader and HtmlFormInputDictionary must be constructed while that
 * context is set, as the last tests show they throw without one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Web;
using System.Xml;
using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Forms.HtmlView;
using SelleZo.Sequence.Runtime;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// Each test builds its own form and instance. The only state the tests share is the static
	/// HttpContext.Current, which CurrentRequest sets and clears and ReadingAPostNeedsAnHttpContext
	/// sets to null.
	/// </summary>
	public class FormsHtmlViewTests
	{
		/// <summary>
		/// A request as a web server hands it to ASP.NET: a POST whose body is <paramref name="body"/>.
		/// </summary>
		sealed class PostRequest : HttpWorkerRequest
		{
			/// <summary>
			/// The UTF-8 bytes of the body are returned as the preloaded entity body, so ASP.NET
			/// parses the posted fields or multipart parts from this array.
			/// </summary>
			readonly byte[] body;
			readonly string contentType;

			public PostRequest(string body, string contentType)
			{
				this.body = Encoding.UTF8.GetBytes(body);
				this.contentType = contentType;
			}

			public override string GetKnownRequestHeader(int index)
			{
				// Only content type and content length are answered, and every other known header
				// reads as absent (null). The content type decides whether the body is parsed as
				// url-encoded fields or as multipart parts.
				if (index == HeaderContentType) return contentType;
				if (index == HeaderContentLength) return body.Length.ToString();
				return null;
			}

			public override byte[] GetPreloadedEntityBody() { return body; }
			public override int GetPreloadedEntityBodyLength() { return body.Length; }
			public override int GetTotalEntityBodyLength() { return body.Length; }
			/// <summary>
			/// The whole body counts as preloaded, so it is taken from GetPreloadedEntityBody;
			/// ReadEntityBody returning 0 reports that no further bytes follow.
			/// </summary>
			public override bool IsEntireEntityBodyIsPreloaded() { return true; }
			public override int ReadEntityBody(byte[] buffer, int size) { return 0; }
			public override string GetHttpVerbName() { return "POST"; }
			public override string GetHttpVersion() { return "HTTP/1.1"; }
			public override string GetUriPath() { return "/Form.aspx"; }
			public override string GetRawUrl() { return "/Form.aspx"; }
			public override string GetQueryString() { return ""; }
			public override string GetLocalAddress() { return "127.0.0.1"; }
			public override int GetLocalPort() { return 80; }
			public override string GetRemoteAddress() { return "127.0.0.1"; }
			public override int GetRemotePort() { return 4000; }
			public override string GetServerName() { return "localhost"; }
			/// <summary>
			/// Everything sent to the response is discarded, because the tests only look at what is
			/// read from the request.
			/// </summary>
			public override void EndOfRequest() { }
			public override void FlushResponse(bool finalFlush) { }
			public override void SendKnownResponseHeader(int index, string value) { }
			public override void SendResponseFromFile(IntPtr handle, long offset, long length) { }
			public override void SendResponseFromFile(string filename, long offset, long length) { }
			public override void SendResponseFromMemory(byte[] data, int length) { }
			public override void SendStatus(int statusCode, string statusDescription) { }
			public override void SendUnknownResponseHeader(string name, string value) { }
		}

		/// <summary>
		/// A using block confines the fake request to the code that reads it: the constructor makes
		/// it the current HttpContext, and Dispose sets the context back to null. By default the
		/// body is posted as url-encoded fields.
		/// </summary>
		sealed class CurrentRequest : IDisposable
		{
			public CurrentRequest(string body, string contentType = "application/x-www-form-urlencoded")
			{
				HttpContext.Current = new HttpContext(new PostRequest(body, contentType));
			}

			public void Dispose()
			{
				HttpContext.Current = null;
			}
		}

		/// <summary>
		/// The three fields come in a fixed order: Code as a text box, Paid as a check box and
		/// Country as a combo box. Tests that read Item elements or Fields by index rely on this
		/// order.
		/// </summary>
		static Form NewForm(bool isMultiple)
		{
			var form = new Form { IsMultiple = isMultiple };
			form.Fields.Add(new TextBoxField { Name = "Code" });
			form.Fields.Add(new CheckBoxField { Name = "Paid" });
			form.Fields.Add(new ComboBoxField { Name = "Country" });
			return form;
		}

		/// <summary>
		/// The view reads only the engine of the activity's workflow instance; an instance of a running
		/// workflow can't be had here (no execution service), so one is set up with just that.
		/// </summary>
		static ActivityInstance NewActivityInstance()
		{
			// Both objects are created without running a constructor, and only their private
			// engine and workflowInstance fields are set by reflection. Every other field stays at
			// its type default.
			var workflowInstance = (WorkflowInstance)FormatterServices.GetUninitializedObject(typeof(WorkflowInstance));
			typeof(WorkflowInstance).GetField("engine", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(workflowInstance, new WorkflowEngine());
			var activityInstance = (ActivityInstance)FormatterServices.GetUninitializedObject(typeof(ActivityInstance));
			typeof(ActivityInstance).GetField("workflowInstance", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(activityInstance, workflowInstance);
			return activityInstance;
		}

		/// <summary>
		/// The keys are the data keys of existing rows, given in the order of their posted row
		/// numbers; appendNewRow asks for a new row as well. In these tests a rowEventData of 2
		/// marks posted row 2 for deletion, and -1 marks no row.
		/// </summary>
		static void Fill(FormInstance instance, DataKey[] keys, bool appendNewRow, int rowEventData)
		{
			new HtmlFormDataAdapter().Fill(new HtmlFormDataReader(keys, appendNewRow, instance.Form.IsMultiple, rowEventData), instance);
		}

		[Fact]
		public void SingleFormRendersAPageWithAControlPerField()
		{
			var form = NewForm(false);
			var data = new FormInstance(form);
			var row = data.NewRow();
			row["Code"].Value = "A1";
			row["Paid"].Value = true;
			row.Field<ListFieldInstance>("Country").Value = 34;
			row.Field<ListFieldInstance>("Country").TextValue = "Spain";

			// RenderForm returns an XmlDocument. For a single form its root is Page, holding one
			// control/Item per field.
			XmlElement page = new FormXmlDefaultView(form, NewActivityInstance(), data, null).RenderForm().DocumentElement;

			Assert.Equal("Page", page.Name);
			// RecordExist is 1 because the instance has a row; the next test shows 0 for an
			// instance without rows.
			Assert.Equal("1", page.GetAttribute("RecordExist"));
			var items = page.SelectNodes("control/Item").Cast<XmlElement>().ToList();
			// Each Item's id is the field name and its fieldId is the field's Id, listed in field
			// order.
			Assert.Equal(new[] { "Code", "Paid", "Country" }, items.Select(i => i.GetAttribute("id")));
			Assert.Equal(form.Fields[0].Id.ToString(), items[0].GetAttribute("fieldId"));
			Assert.Equal("A1", items[0].GetAttribute("value"));
			// The boolean is written with its ToString form, so it reads True with a capital.
			Assert.Equal("True", items[1].GetAttribute("value"));
			// For the combo box, value holds the stored list value (34) and text holds the display
			// text.
			Assert.Equal("34", items[2].GetAttribute("value"));
			Assert.Equal("Spain", items[2].GetAttribute("text"));
			// A combo box without a data source lists only its blank item.
			Assert.Equal("0", ((XmlElement)items[2].SelectSingleNode("subItem")).GetAttribute("value"));
		}

		[Fact]
		public void SingleFormOfAnInstanceWithoutRowsShowsDefaultValues()
		{
			// Giving Country a Boolean secondary type makes its default render as False, while the
			// text box's default renders as an empty string.
			var form = NewForm(false);
			((ComboBoxField)form.Fields[2]).DbSecondaryFieldType = System.Data.DbType.Boolean;

			XmlElement page = new FormXmlDefaultView(form, NewActivityInstance(), new FormInstance(form), null).RenderForm().DocumentElement;

			Assert.Equal("0", page.GetAttribute("RecordExist"));
			var items = page.SelectNodes("control/Item").Cast<XmlElement>().ToList();
			Assert.Equal("", items[0].GetAttribute("value"));
			Assert.Equal("False", items[2].GetAttribute("value"));
		}

		[Fact]
		public void MultipleFormRendersHeadersAndRowsAndARowToDeleteGetsIdZero()
		{
			var form = NewForm(true);
			var data = new FormInstance(form);
			data.NewRow()["Code"].Value = "A1";
			var deleted = data.NewRow();
			deleted["Code"].Value = "B2";
			deleted.ActionType = FormInstanceRowActionType.Delete;

			XmlElement rows = new FormXmlDefaultView(form, NewActivityInstance(), data, null).RenderForm().DocumentElement;

			Assert.Equal("rows", rows.Name);
			// There is one HeaderTitle per field, and its sortParameter is the field name.
			Assert.Equal(new[] { "Code", "Paid", "Country" }, rows.SelectNodes("HeaderTitle").Cast<XmlElement>().Select(h => h.GetAttribute("sortParameter")));
			var rowElements = rows.SelectNodes("row").Cast<XmlElement>().ToList();
			// Rows are numbered from 1 in order. The row marked for deletion gets id 0 instead of
			// 2, but it still renders its values.
			Assert.Equal(new[] { "1", "0" }, rowElements.Select(r => r.GetAttribute("id")));
			Assert.Equal(new[] { "A1", "B2" }, rowElements.Select(r => ((XmlElement)r.SelectSingleNode("column/Item[@id='Code']")).GetAttribute("value")));
		}

		[Fact]
		public void PostedSingleFormFillsARowToInsert()
		{
			var instance = new FormInstance(NewForm(false));
			// For a single form the fields post under their plain names, and the combo box's text
			// comes under textbox plus the field name.
			using (new CurrentRequest("Code=B2&Paid=on&Country=34&textboxCountry=Spain"))
			{
				// With no keys and appendNewRow true, the single posted row becomes a row to
				// insert that has no data key.
				Fill(instance, null, true, -1);
			}

			var row = Assert.Single(instance.Rows);
			Assert.Equal(FormInstanceRowActionType.Insert, row.ActionType);
			Assert.Null(row.UniqueDataKey);
			var values = row.ToDictionary();
			Assert.Equal("B2", values["Code"]);
			Assert.Equal(true, values["Paid"]);
			// ToDictionary puts the combo box's text under the field name and its value under the
			// name plus .value; the posted 34 comes back as an int.
			Assert.Equal("Spain", values["Country"]);
			Assert.Equal(34, values["Country.value"]);
		}

		[Fact]
		public void PostedMultipleFormReadsEachRowUnderItsIdAndDeletesTheMarkedRow()
		{
			var instance = new FormInstance(NewForm(true));
			var keys = new[] { new DataKey("fldId", 10), new DataKey("fldId", 11) };
			// In a multiple form each field posts as name_rowNumber. Rows 1 and 2 pair with
			// keys[0] and keys[1], and row 0 is the appended new row.
			using (new CurrentRequest("Code_1=A&Code_2=B&Paid_2=on&Code_0=C"))
			{
				Fill(instance, keys, true, 2);
			}

			// Trace: row 1 has key 10 and becomes an update. Row 2 has key 11 and is the row
			// rowEventData names, so it becomes a delete. Row 0 has no key and comes last as the
			// insert.
			Assert.Equal(new[] { FormInstanceRowActionType.Update, FormInstanceRowActionType.Delete, FormInstanceRowActionType.Insert }, instance.Rows.Select(r => r.ActionType).ToArray());
			Assert.Equal(new[] { keys[0], keys[1], null }, instance.Rows.Select(r => r.UniqueDataKey));
			Assert.Equal(new object[] { "A", "B", "C" }, instance.Rows.Select(r => r["Code"].Value));
			// A check box that is not ticked posts nothing, which reads as unticked.
			Assert.Equal(new object[] { false, true, false }, instance.Rows.Select(r => r.ToDictionary()["Paid"]));
		}

		[Fact]
		public void AdvancedComboPostsItsTextUnderTheFieldName()
		{
			var form = new Form();
			form.Fields.Add(new AdvancedComboField { Name = "City" });
			var instance = new FormInstance(form);
			// Compared with a combo box the roles are swapped: the field name carries the text,
			// and textbox plus the name carries the value.
			using (new CurrentRequest("City=Madrid&textboxCity=28"))
			{
				Fill(instance, null, true, -1);
			}

			var city = instance.Rows[0].Field<ListFieldInstance>("City");
			Assert.Equal("28", city.Value);
			Assert.Equal("Madrid", city.TextValue);
		}

		[Fact]
		public void PostedFileBecomesTheFieldsAttachment()
		{
			var form = new Form();
			form.Fields.Add(new FileUploadField { Name = "Doc" });
			var instance = new FormInstance(form);
			// This is a multipart body with boundary XyZ. The posted filename includes a directory
			// path, but only report.txt is kept, both as the attachment's name and as the field's
			// value.
			string body = "--XyZ\r\nContent-Disposition: form-data; name=\"Doc\"; filename=\"C:\\\\temp\\\\report.txt\"\r\nContent-Type: text/plain\r\n\r\nhello\r\n--XyZ--\r\n";
			using (new CurrentRequest(body, "multipart/form-data; boundary=XyZ"))
			{
				Fill(instance, null, true, -1);
			}

			var doc = instance.Rows[0].Field<FileUploadFieldInstance>("Doc");
			Assert.Equal("report.txt", doc.AttachmentInfo.FileName);
			Assert.Equal("text/plain", doc.AttachmentInfo.ContentType);
			Assert.Equal("hello", Encoding.UTF8.GetString(doc.AttachmentInfo.Content));
			Assert.Equal("report.txt", doc.Value);
		}

		[Theory]
		[InlineData("Doc=", "00000000-0000-0000-0000-000000000000")]
		[InlineData("Doc=report.txt&isdefaultDoc=1&hiddenDoc=6f9619ff-8b86-d011-b42d-00c04fc964ff", "6f9619ff-8b86-d011-b42d-00c04fc964ff")]
		[InlineData("Doc=report.txt&isdefaultDoc=0&hiddenDoc=6f9619ff-8b86-d011-b42d-00c04fc964ff", "00000000-0000-0000-0000-000000000000")]
		public void FileInputWithoutAFileClearsOrKeepsTheDefaultAttachment(string post, string attachmentId)
		{
			var form = new Form();
			form.Fields.Add(new FileUploadField { Name = "Doc" });
			var instance = new FormInstance(form);
			using (new CurrentRequest(post))
			{
				Fill(instance, null, true, -1);
			}

			var doc = instance.Rows[0].Field<FileUploadFieldInstance>("Doc");
			// No file was uploaded, so AttachmentInfo is null in every case; only the attachment
			// id differs between the cases.
			Assert.Null(doc.AttachmentInfo);
			Assert.Equal(new Guid(attachmentId), doc.AttachmentId);
		}

		[Fact]
		public void FormInputExpressionReadsThePostedValueAsTheFieldsType()
		{
			var form = NewForm(false);
			// HtmlFormInputDictionary reads the current request, so it is created inside the using
			// block, where a request is set.
			using (new CurrentRequest("Code=ABCD"))
			{
				// Length is a member of string: the indexer's object result is converted to the
				// type of the form's field "Code".
				Assert.Equal(4, SqExpression.Object("rt.Input[\"Code\"].Length").Invoke<int>(form, new HtmlFormInputDictionary()));
			}
		}

		[Fact]
		public void ReadingAPostNeedsAnHttpContext()
		{
			// Any context a previous test left behind is cleared, so both constructors meet the
			// case of a missing context.
			HttpContext.Current = null;

			// Both constructors check for the context straight away, so the HttpException comes at
			// construction, before anything is read.
			Assert.Equal("This operation requires an HTTP context.", Assert.Throws<HttpException>(() => new HtmlFormDataReader(null, true, false, -1)).Message);
			Assert.Equal("This operation requires an HTTP context.", Assert.Throws<HttpException>(() => new HtmlFormInputDictionary()).Message);
		}

		[Fact]
		public void FormInputIsReadOnly()
		{
			using (new CurrentRequest("Code=ABCD"))
			{
				var input = new HtmlFormInputDictionary();

				Assert.Equal("ABCD", input["Code"]);
				// Reading returns the posted text, while Add throws InvalidOperationException and
				// leaves the dictionary unchanged.
				Assert.Equal("Read-only items cannot be modified.", Assert.Throws<InvalidOperationException>(() => input.Add("Code", "x")).Message);
			}
		}
	}
}
