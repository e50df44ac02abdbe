using System.ComponentModel;
using System.IO;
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
            Assert.Contains("<td>Bob &amp; Co</td>", html);
            Assert.Equal(2, grid.Items.Count);
            Assert.Equal(2, grid.MasterTableView.RenderColumns.Length);
        }

        [Fact]
        public void SkinIsFoundByNameInTheSkinsAssembly()
        {
            EmbeddedSkinAttribute skin = SkinRegistrar.GetEmbeddedSkinAttribute(typeof(RadGrid), "Sequence8");

            Assert.NotNull(skin);
            Assert.Equal("SelleZo.Rad.Web.UI.Skins.Sequence8.Grid.Sequence8.css", skin.CssResourceName);
            Assert.Contains(".RadGrid_Sequence8", SkinRegistrar.GetDesignTimeStyleSheet(new RadGrid { Skin = "Sequence8" }));
            Assert.Null(SkinRegistrar.GetEmbeddedSkinAttribute(typeof(RadGrid), "NoSuchSkin"));
        }

        [Fact]
        public void LicenceCheckRefusesTheGrid()
        {
            Assert.False(LicenseManager.IsValid(typeof(RadGrid)));
            Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(RadGrid)));
        }
    }
}
