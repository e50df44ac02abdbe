using System.Web.UI;

// Only the stylesheets shipped in this folder are declared; the other skins' art is missing.
[assembly: WebResource("SelleZo.Rad.Web.UI.Skins.Sequence8.Grid.Sequence8.css", "text/css")]
