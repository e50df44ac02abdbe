using System.Web.UI;

[assembly: WebResource("SelleZo.Rad.Web.UI.Skins.Default.Grid.Default.css", "text/css")]
