// Named by using-directives of this assembly but holding no type here (the web UI types live in
// the web assemblies); declared empty so those directives compile.
namespace SelleZo.Sequence.Web.UI { }
