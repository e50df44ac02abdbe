// Namespaces that using-directives of this assembly name but that hold no type here. Declaring
// them empty lets those directives compile.
namespace SelleZo.Sequence.Process.Objects { }
namespace SelleZo.Sequence.SAPConnector.Activities.RfcConsumer { }
namespace SelleZo.Sequence.SAPConnector.Activities.RfcConsumer.CustomAttributes { }
namespace SelleZo.Sequence.SAPConnector.Generator { }
