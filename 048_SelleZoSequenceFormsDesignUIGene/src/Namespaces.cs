// using directives in this part name namespaces that no file declares; these empty declarations let those usings compile.
namespace SelleZo.Sequence.Data.Common { }
