// Namespaces that using-directives of this assembly name but that hold no type here. Declaring
// them empty lets those directives compile.
namespace SelleZo.Properties { }
namespace SelleZo.Sequence.Entities { }
namespace SelleZo.Sequence.HotOperations.Api { }
namespace SelleZo.Sequence.HotOperations.IntegrationEvents { }
namespace SelleZo.Sequence.HotOperations.Localization { }
namespace SelleZo.Sequence.HotOperations.Logging { }
namespace SelleZo.Sequence.HotOperations.Properties { }
namespace SelleZo.Sequence.HotOperations.Runtime { }
namespace SelleZo.Sequence.HotOperations.Security { }
namespace SelleZo.Sequence.HotOperations.Security.DataSource { }
namespace SelleZo.Sequence.HotOperations.Tasks { }
namespace SelleZo.Sequence.Rules { }
namespace SelleZo.Sequence.Runtime.Descriptors { }
