// using directives in this part name namespaces that no file declares (or that hold no public type in the
// parts it references); these empty declarations let those usings compile (they add no types).
namespace SelleZo.Web { }
namespace SelleZo.Web.Extensions { }
