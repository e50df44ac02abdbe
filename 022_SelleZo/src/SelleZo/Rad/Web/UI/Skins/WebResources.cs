using System.Web.UI;

[assembly: WebResource("SelleZo.Rad.Web.UI.Skins.Default.Grid.Default.css", "text/css")]
[assembly: WebResource("SelleZo.Rad.Web.UI.Common.Core.js", "text/javascript")]
[assembly: WebResource("SelleZo.Rad.Web.UI.Common.jQuery.js", "text/javascript")]
