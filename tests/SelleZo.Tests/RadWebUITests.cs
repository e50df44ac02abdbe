/*
 * Exercises the Rad web controls without a browser: a grid bound to plain objects and rendered to
 * text, a client column reorder replayed as a postback event, skin lookup by control type and skin
 * name, the licence check on the grid, and a time picker adapter fed an entity association. The
 * rendering tests share Render, which writes a control's markup into a string.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Web.UI;
using SelleZo.Rad.Web.UI;
using Xunit;

namespace SelleZo.Tests
{
    public class RadWebUITests
    {
        public class Order
        {
            public int Id { get; set; }
            public string Customer { get; set; }
        }

        /// <summary>
        /// Three int properties give the reorder test three columns whose unique names are A, B and
        /// C, in declared order.
        /// </summary>
        public class Line
        {
            public int A { get; set; }
            public int B { get; set; }
            public int C { get; set; }
        }

        /// <summary>
        /// Renders the control and its children into a string; the HtmlTextWriter is disposed
        /// before the text is read, so nothing it holds back is lost from the result.
        /// </summary>
        private static string Render(Control control)
        {
            StringWriter text = new StringWriter();
            using (HtmlTextWriter writer = new HtmlTextWriter(text))
            {
                control.RenderControl(writer);
            }
            return text.ToString();
        }

        [Fact]
        public void BoundGridRendersARowPerRecordAndACellPerColumn()
        {
            RadGrid grid = new RadGrid { ID = "Orders" };
            grid.DataSource = new[] { new Order { Id = 1, Customer = "Ann" }, new Order { Id = 2, Customer = "Bob & Co" } };
            grid.DataBind();

            string html = Render(grid);

            Assert.Contains("RadGrid RadGrid_Default", html);
            Assert.Contains("<th>Id</th>", html);
            Assert.Contains("<th>Customer</th>", html);
            Assert.Contains("<td>Ann</td>", html);
            // The ampersand in the bound value comes out as &amp;, so cell text is HTML-encoded
            // when rendered.
            Assert.Contains("<td>Bob &amp; Co</td>", html);
            Assert.Equal(2, grid.Items.Count);
            Assert.Equal(2, grid.MasterTableView.RenderColumns.Length);
        }

        [Fact]
        public void ColumnDraggedPastTwoColumnsInReorderModeLandsAtTheDropColumn()
        {
            Page page = new Page();
            RadGrid grid = new RadGrid { ID = "Lines" };
            // In Reorder mode the dragged column is inserted at the drop column and the ones
            // between shift over: from A, B, C with A dropped on C the result is B, C, A, whereas
            // exchanging the two would give C, B, A.
            grid.ClientSettings.ColumnsReorderMethod = GridClientSettings.GridColumnsReorderMethod.Reorder;
            // The grid goes on a page so that it and its table view have the unique ids the event
            // argument refers to.
            page.Controls.Add(grid);
            grid.DataSource = new[] { new Line { A = 1, B = 2, C = 3 } };
            grid.DataBind();

            // The argument is comma-separated: the command, the table view's UniqueID, then the
            // unique names of the two columns.
            grid.RaisePostBackEvent("ReorderColumns," + grid.MasterTableView.UniqueID + ",C,A");

            Assert.Equal(new[] { "B", "C", "A" }, grid.MasterTableView.RenderColumns.Select(c => c.UniqueName).ToArray());
        }

        [Fact]
        public void SkinIsFoundByNameInTheSkinsAssembly()
        {
            // The skin is looked up by the control's type and the skin name; an unknown name gives
            // null, as the last assertion shows.
            EmbeddedSkinAttribute skin = SkinRegistrar.GetEmbeddedSkinAttribute(typeof(RadGrid), "Sequence8");

            Assert.NotNull(skin);
            Assert.Equal("SelleZo.Rad.Web.UI.Skins.Sequence8.Grid.Sequence8.css", skin.CssResourceName);
            // The design-time style sheet for the skin carries the RadGrid_<skin> class, the same
            // pattern the rendered grid puts on its element.
            Assert.Contains(".RadGrid_Sequence8", SkinRegistrar.GetDesignTimeStyleSheet(new RadGrid { Skin = "Sequence8" }));
            Assert.Null(SkinRegistrar.GetEmbeddedSkinAttribute(typeof(RadGrid), "NoSuchSkin"));
        }

        [Fact]
        public void LicenceCheckRefusesTheGrid()
        {
            // Both paths refuse: IsValid answers false, and Validate throws instead of returning.
            Assert.False(LicenseManager.IsValid(typeof(RadGrid)));
            Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(RadGrid)));
        }

        [Fact]
        public void ToolBarSkinIsFoundForTheToolBar()
        {
            EmbeddedSkinAttribute skin = SkinRegistrar.GetEmbeddedSkinAttribute(typeof(RadToolBar), "Office2007");

            Assert.NotNull(skin);
            Assert.Equal("SelleZo.Rad.Web.UI.Skins.Office2007.ToolBar.Office2007.css", skin.CssResourceName);
        }

        [Fact]
        public void ToolTipSkinIsFoundForTheToolTip()
        {
            EmbeddedSkinAttribute skin = SkinRegistrar.GetEmbeddedSkinAttribute(typeof(RadToolTip), "Office2007");

            Assert.NotNull(skin);
            Assert.Equal("SelleZo.Rad.Web.UI.Skins.Office2007.ToolTip.Office2007.css", skin.CssResourceName);
        }

        /// <summary>
        /// Exposes the adapter's protected SetValues so the test can call it with only an entity
        /// property, passing null as the second argument.
        /// </summary>
        private sealed class TimeAdapter : SelleZo.Sequence.Web.UI.RadControls.RadTimePickerAdapter
        {
            public TimeAdapter(RadTimePicker picker) : base(picker) { }

            public void Set(SelleZo.Sequence.Data.Modeling.EntityProperty property)
            {
                SetValues(property, null);
            }
        }

        [Fact]
        public void TimePickerBoundToAnAssociationWithoutDisplayMemberKeepsItsTime()
        {
            // One table-backed entity with an integer key and a reference association named
            // Parent, which has no display member.
            var model = new SelleZo.Sequence.Data.EntityDataModel();
            model.DataSources.Add(new DataModelTests.RecordedTable { Name = "Orders", TableName = "tblOrders" });
            model.EntityModelFragment =
                "<EntityModelFragment Version=\"1.0\" xmlns=\"http://pmnsoft.com/sequence/2010/11/data/modeling\">" +
                "<EntityContainer Namespace=\"ref:Self\">" +
                "<EntityDataSource Name=\"Orders\" TypeKind=\"Table\" />" +
                "<EntityType Name=\"OrderItem\" DataSource=\"Orders\">" +
                "<EntityProperty Name=\"Id\" DataSourceName=\"fldId\" TypeKind=\"Int32\" IsPrimaryKey=\"true\" />" +
                "<EntityAssociation Name=\"Parent\" KeyMembers=\"Id\" RelatedQuery=\"Orders\" RelatedKeyMembers=\"Id\" TypeKind=\"EntityReference\" />" +
                "</EntityType>" +
                "<EntityQuery Name=\"Orders\" ElementType=\"OrderItem\" DataSource=\"Orders\" TypeKind=\"Table\" />" +
                "</EntityContainer>" +
                "</EntityModelFragment>";
            var parent = SelleZo.Sequence.Data.DataContextManager.CreateDataContext(model, null).EntityModel.GetQuery("Orders").ElementType.GetMember("Parent");
            RadTimePicker picker = new RadTimePicker { SelectedTime = new TimeSpan(9, 30, 0) };

            // The association member, not a scalar property, is handed to the adapter; with
            // nothing to display, the picker's time must stay as it was.
            new TimeAdapter(picker).Set(parent);

            Assert.Equal(new TimeSpan(9, 30, 0), picker.SelectedTime);
        }
    }
}
