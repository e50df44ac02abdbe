// using directives in this part name namespaces that no file declares; these empty declarations let
// those usings compile (they add no types).
namespace SelleZo.Diagnostics { }
namespace SelleZo.Sequence.Cmn { }
namespace SelleZo.Sequence.Diagnostics.ComponentModel { }
namespace SelleZo.Sequence.Events { }
namespace SelleZo.Sequence.Instrumentation { }
namespace SelleZo.Sequence.Metadata { }
namespace SelleZo.Sequence.Activities.Locale { }
namespace SelleZo.Sequence.Activities.Targetables { }
