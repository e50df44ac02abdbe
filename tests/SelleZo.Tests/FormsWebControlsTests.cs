/*
 * Tests the form web controls on their own, outside a running page: the data-bound Form and
 * FormPart, ComboBox binding and load on demand, the text, date and editor inputs, the Grid, cell
 * export and upload ids. Template wraps a delegate as an ITemplate, so each test builds its child
 * controls inline. HostedForm puts the form on a new Page and exposes its protected OnInit and
 * ExtractRowValues, so a test calls Initialize before it assigns DataSource and binds. Render
 * writes a control to a string for checks on its HTML, and posted data is fed straight through
 * IPostBackDataHandler or ICallbackEventHandler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using Xunit;
using Button = SelleZo.Sequence.Forms.Web.UI.Controls.Button;
using ComboBox = SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox;
using Form = SelleZo.Sequence.Forms.Web.UI.Controls.Form;
using TextBox = SelleZo.Sequence.Forms.Web.UI.Controls.TextBox;

namespace SelleZo.Tests
{
    public class FormsWebControlsTests
    {
        /// <summary>
        /// This is the row type for the data sources: Id is used as the value field and Name as the
        /// text field.
        /// </summary>
        public class Person
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// The delegate runs each time InstantiateIn is called, receiving the container it is to
        /// fill.
        /// </summary>
        private sealed class Template : ITemplate
        {
            private readonly Action<Control> build;

            public Template(Action<Control> build)
            {
                this.build = build;
            }

            public void InstantiateIn(Control container)
            {
                build(container);
            }
        }

        /// <summary>A control that hands a fixed value to its container when values are extracted.</summary>
        private sealed class FixedValue : Control, IBindableControl
        {
            private readonly string field;
            private readonly string value;

            public FixedValue(string field, string value)
            {
                this.field = field;
                this.value = value;
            }

            /// <summary>
            /// The fixed value is written under its field name, and a later write under the same
            /// name overwrites it.
            /// </summary>
            public void ExtractValues(IOrderedDictionary dictionary)
            {
                dictionary[field] = value;
            }
        }

        /// <summary>A form on a page, whose initialisation and value extraction the test runs.</summary>
        private sealed class HostedForm : Form
        {
            public HostedForm()
            {
                // The form is put into a new Page's control tree when it is constructed, so it
                // already has a page when it is initialised and bound.
                new Page().Controls.Add(this);
            }

            public void Initialize()
            {
                OnInit(EventArgs.Empty);
            }

            public IOrderedDictionary ExtractValues()
            {
                // The values are gathered into a new ordered dictionary, so it holds only what the
                // form extracts.
                var values = new OrderedDictionary();
                ExtractRowValues(values, true);
                return values;
            }
        }

        private sealed class CellTextExporter : SelleZo.Sequence.Forms.Web.UI.Grid.Export.TableViewExporter
        {
            public CellTextExporter()
                : base(new SelleZo.Sequence.Forms.Web.UI.Controls.GridTableView(), new GridExportSettings())
            {
            }

            /// <summary>
            /// Runs the exporter's cell text extraction on a table cell that holds only the given
            /// text.
            /// </summary>
            public string Text(string cellText)
            {
                return ExtractTextFromCellControls(new object(), new TableCell { Text = cellText });
            }
        }

        private static string Render(Control control)
        {
            var text = new StringWriter();
            using (var writer = new HtmlTextWriter(text))
            {
                // Disposing the HtmlTextWriter flushes it, and the StringWriter still returns its
                // text after being closed.
                control.RenderControl(writer);
            }
            return text.ToString();
        }

        private static void NameBox(Control container)
        {
            var box = new TextBox { ID = "Name" };
            // When it binds, the box takes Name from the data item of its naming container, which
            // is the form's row.
            box.DataBinding += (sender, e) => box.Text = (string)DataBinder.Eval(((IDataItemContainer)box.NamingContainer).DataItem, "Name");
            container.Controls.Add(box);
        }

        private static ComboBox People(params string[] names)
        {
            var people = new Person[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                // Ids start at 1, so the second name gets value 2.
                people[i] = new Person { Id = i + 1, Name = names[i] };
            }
            return new ComboBox { ID = "people", DataSource = people, DataTextField = "Name", DataValueField = "Id" };
        }

        [Fact]
        public void FormEditsTheBoundRecordInItsContentTemplate()
        {
            var form = new HostedForm { ID = "person", ContentTemplate = new Template(NameBox) };
            form.Initialize();
            // The data is bound only after Initialize has run OnInit.
            form.DataSource = new[] { new Person { Id = 1, Name = "Ann & Co" } };
            form.DataBind();

            string html = Render(form);

            // With a record the form opens in edit mode. The input's name person$Name joins the
            // form ID and the box ID, and the text is HTML-encoded.
            Assert.Equal(FormViewMode.Edit, form.CurrentMode);
            // A height of 400px and a width of 500px appear in the output, although the test sets
            // no size.
            Assert.Contains("height:400px;width:500px", html);
            Assert.Contains("<input type=\"text\" name=\"person$Name\"", html);
            Assert.Contains("value=\"Ann &amp; Co\"", html);
        }

        [Fact]
        public void FormOnEmptyDataInsertsAndUpsertRaisesInsert()
        {
            var form = new HostedForm { ID = "person" };
            form.ContentTemplate = new Template(c => c.Controls.Add(new Button { ID = "save", CommandName = "Upsert", Text = "Save" }));
            bool inserting = false;
            form.ItemInserting += (sender, e) => inserting = true;
            form.Initialize();
            // With no records the form switches to insert mode, so the button's Upsert command
            // raises ItemInserting.
            form.DataSource = new Person[0];
            form.DataBind();

            ((IPostBackEventHandler)form.Row.FindControl("save")).RaisePostBackEvent(string.Empty);

            Assert.Equal(FormViewMode.Insert, form.CurrentMode);
            Assert.True(inserting);
        }

        [Fact]
        public void ReadOnlyFormStaysReadOnlyOnEmptyData()
        {
            // ReadOnly wins over the insert mode that empty data would otherwise give.
            var form = new HostedForm { ID = "person", ReadOnly = true, ContentTemplate = new Template(NameBox) };
            form.Initialize();
            form.DataSource = new Person[0];
            form.DataBind();

            Assert.Equal(FormViewMode.ReadOnly, form.CurrentMode);
        }

        [Fact]
        public void PartialBindingTakesValuesOnlyFromFormParts()
        {
            // With partial binding only controls inside a FormPart supply values. Outside sits
            // directly in the content template, so it is left out.
            var form = new HostedForm { ID = "person", EnablePartialBinding = true };
            form.ContentTemplate = new Template(c =>
            {
                c.Controls.Add(new FixedValue("Outside", "x"));
                var part = new FormPart { ID = "part" };
                part.ContentTemplate = new Template(p => p.Controls.Add(new FixedValue("Name", "Bob")));
                c.Controls.Add(part);
            });
            form.Initialize();
            form.DataSource = new[] { new Person { Id = 1, Name = "Ann" } };
            form.DataBind();

            IOrderedDictionary values = form.ExtractValues();

            Assert.Equal("Bob", values["Name"]);
            Assert.False(values.Contains("Outside"));
        }

        [Fact]
        public void PlaceHolderFormWritesOnlyTheControlsOfItsRow()
        {
            // PlaceHolder mode renders no table around the row, so the output starts with the span
            // of the Name control, person_Name.
            var form = new HostedForm { ID = "person", RenderMode = FormRenderMode.PlaceHolder, ContentTemplate = new Template(NameBox) };
            form.Initialize();
            form.DataSource = new[] { new Person { Id = 1, Name = "Ann" } };
            form.DataBind();

            string html = Render(form);

            Assert.DoesNotContain("<table", html);
            Assert.StartsWith("<span id=\"person_Name\"", html);
        }

        [Fact]
        public void FormPartRefusesDirectChangesToItsControls()
        {
            var part = new FormPart { ID = "part" };
            part.ContentTemplate = new Template(c => c.Controls.Add(new LiteralControl("<b>in part</b>")));

            // A part's controls come only from its content template. Adding one directly throws an
            // error naming the part's ID, and rendering still shows just the template's content.
            var error = Assert.Throws<InvalidOperationException>(() => part.Controls.Add(new LiteralControl("x")));

            Assert.Contains("FormPart with ID 'part'", error.Message);
            Assert.Equal("<b>in part</b>", Render(part));
        }

        [Fact]
        public void ComboBoxBindsItemsWithAnEmptyItemAndSelectsByValue()
        {
            ComboBox combo = People("Ann", "Bob");
            // The empty item goes in at index 0, ahead of the two bound people, which makes three
            // items.
            combo.AutoInsertEmptyItem = true;
            combo.EmptyItemText = "(none)";
            combo.EmptyItemValue = "0";
            combo.DataBind();

            Assert.True(combo.TrySetSelectedValue("2"));
            string html = Render(combo);

            Assert.Equal(3, combo.Items.Count);
            Assert.Equal("(none)", combo.Items[0].Text);
            Assert.Contains("<option value=\"2\" selected=\"selected\">", html);
            // A value that matches no item returns false and clears the selection to -1, rather
            // than keeping value 2 selected.
            Assert.False(combo.TrySetSelectedValue("9"));
            Assert.Equal(-1, combo.SelectedIndex);
        }

        [Fact]
        public void ComboBoxItemWithoutValueStandsForItsText()
        {
            // An item created without a value takes its text as its Value.
            Assert.Equal("Ann", new ComboBoxItem("Ann").Value);
            Assert.Equal("1", new ComboBoxItem("Ann", "1").Value);
        }

        private static string[] Texts(Dictionary<string, object> answer)
        {
            // The callback result has Items as an array of objects with a Text member, which
            // JavaScriptSerializer turns into an ArrayList of dictionaries.
            var items = (ArrayList)answer["Items"];
            var texts = new string[items.Count];
            for (int i = 0; i < texts.Length; i++)
            {
                texts[i] = (string)((Dictionary<string, object>)items[i])["Text"];
            }
            return texts;
        }

        [Fact]
        public void LoadOnDemandSendsPagesAndTheEmptyItemOnlyFirst()
        {
            ComboBox combo = People("Ann", "Bob", "Cid", "Dan", "Eve");
            combo.EnableAutomaticLoadOnDemand = true;
            combo.ShowMoreResultsBox = true;
            combo.ItemsPerRequest = 2;
            combo.AutoInsertEmptyItem = true;
            combo.EmptyItemText = "(none)";
            var callback = (ICallbackEventHandler)combo;

            var json = new JavaScriptSerializer();

            // NumberOfItems is how many items the client already shows. Trace: starting from 0
            // with ItemsPerRequest 2, the page holds Ann and Bob, and the empty item is prepended
            // only to this first page; starting from 4, only Eve remains, so EndOfItems is true.
            callback.RaiseCallbackEvent("{\"Text\":\"\",\"NumberOfItems\":0}");
            var first = json.Deserialize<Dictionary<string, object>>(callback.GetCallbackResult());
            callback.RaiseCallbackEvent("{\"Text\":\"\",\"NumberOfItems\":4}");
            var last = json.Deserialize<Dictionary<string, object>>(callback.GetCallbackResult());

            Assert.Equal(new[] { "(none)", "Ann", "Bob" }, Texts(first));
            Assert.Equal(false, first["EndOfItems"]);
            // The message counts items 1 to 2 out of the 5 people, without counting the empty
            // item.
            Assert.Equal("Items <b>1</b>-<b>2</b> out of <b>5</b>", first["Message"]);
            Assert.Equal(new[] { "Eve" }, Texts(last));
            Assert.Equal(true, last["EndOfItems"]);
        }

        [Fact]
        public void TextAreaIsAlwaysMultiLineWithFiveRows()
        {
            var area = new TextArea { ID = "notes", Text = "a<b" };
            // Setting SingleLine has no effect: TextMode still reads MultiLine, the output is a
            // textarea with 5 rows, and the text inside it is HTML-encoded.
            area.TextMode = InputMode.SingleLine;

            string html = Render(area);

            Assert.Equal(InputMode.MultiLine, area.TextMode);
            Assert.Contains("<textarea rows=\"5\" name=\"notes\"", html);
            Assert.Contains(">a&lt;b</textarea>", html);
        }

        [Fact]
        public void TextBoxTakesThePostedText()
        {
            var box = new TextBox { ID = "name", Text = "Ann" };
            var posted = new NameValueCollection { { "name", "Bob" } };

            // LoadPostData returns true because the posted Bob differs from the current Ann.
            bool changed = ((IPostBackDataHandler)box).LoadPostData("name", posted);

            Assert.True(changed);
            Assert.Equal("Bob", box.Text);
        }

        [Fact]
        public void DatePickerOffersDatesFrom1900AndRefusesEarlierOnes()
        {
            var picker = new DatePicker { ID = "born" };
            var handler = (IPostBackDataHandler)picker;

            // The min attribute limits what the browser offers to dates from 1900-01-01 on.
            Assert.Contains("min=\"1900-01-01\"", Render(picker));
            Assert.True(handler.LoadPostData("born", new NameValueCollection { { "born", "1950-03-04" } }));
            Assert.Equal(new DateTime(1950, 3, 4), picker.SelectedDate);
            // An earlier posted date still reports a change, but it leaves SelectedDate null.
            Assert.True(handler.LoadPostData("born", new NameValueCollection { { "born", "1899-12-31" } }));
            Assert.Null(picker.SelectedDate);
        }

        [Fact]
        public void EditorRemovesScriptsEvenWhenTheyAreAllowed()
        {
            var editor = new Editor { ID = "body" };
            // Even with AllowScripts set, the event attribute and the script element are removed
            // from the posted content, which leaves <p>Hi</p>.
            editor.AllowScripts = true;
            var posted = new NameValueCollection { { "body", "<p onclick=\"steal()\">Hi</p><script>steal()</script>" } };

            ((IPostBackDataHandler)editor).LoadPostData("body", posted);

            Assert.Equal("<p>Hi</p>", editor.Content);
            // The content area mode is Div, although the test never sets it.
            Assert.Equal(EditorContentAreaMode.Div, editor.ContentAreaMode);
        }

        [Fact]
        public void GridPagesByDefaultAndWritesRightToLeftForSuchCultures()
        {
            var people = new Person[12];
            for (int i = 0; i < people.Length; i++)
            {
                people[i] = new Person { Id = i + 1, Name = "P" + i };
            }
            // Arabic is written right to left, so the grid renders dir="rtl".
            var grid = new Grid { ID = "people", Culture = new CultureInfo("ar-SA") };
            grid.DataSource = people;
            grid.DataBind();

            string html = Render(grid);

            // Paging is on without being set: 12 people are bound and only 10 items are shown on
            // the first page.
            Assert.True(grid.AllowPaging);
            Assert.Equal(10, grid.Items.Count);
            Assert.Contains("dir=\"rtl\"", html);
            // Grid lines are None, although the test never sets them.
            Assert.Equal(GridLines.None, grid.GridLines);
        }

        [Fact]
        public void ExportedCellTextTurnsNonBreakingSpacesIntoSpaces()
        {
            var exporter = new CellTextExporter();

            // Non-breaking space entities turn into plain spaces and the result is trimmed, so a
            // cell holding only &nbsp; gives an empty string.
            Assert.Equal("a b", exporter.Text("a&nbsp;b"));
            Assert.Equal(string.Empty, exporter.Text("&nbsp;"));
        }

        [Fact]
        public void ChunkUploadIdsBecomeStableGuids()
        {
            var first = new SelleZo.Sequence.Forms.Web.UI.Controls.ChunkMetaData(0, 1, "upload-1");
            var second = new SelleZo.Sequence.Forms.Web.UI.Controls.ChunkMetaData(0, 3, "upload-1");
            // An id that is already a Guid in D format is kept as it is. Any other id is mapped so
            // that the same id gives the same Guid whatever the second argument.
            string guid = Guid.NewGuid().ToString("D");

            Assert.Equal(first.UploadID, second.UploadID);
            Assert.True(Guid.TryParse(first.UploadID, out Guid parsed));
            // A second argument of 1 makes a single-chunk upload, and 3 does not.
            Assert.True(first.IsSingleChunkUpload);
            Assert.False(second.IsSingleChunkUpload);
            Assert.Equal(guid, new SelleZo.Sequence.Forms.Web.UI.Controls.ChunkMetaData(0, 1, guid).UploadID);
        }

        [Fact]
        public void PostedFileStoredUnderAnythingButAGuidIsRefused()
        {
            // A stored name that is not a Guid, such as a relative path, throws FormatException
            // when the object is constructed.
            Assert.Throws<FormatException>(() =>
                new SelleZo.Sequence.Forms.Web.UI.Controls.AsyncPostedFile(null, "../secret.txt", 10));
        }
    }
}
