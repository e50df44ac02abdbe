// Namespaces that using-directives in the messaging files name but that hold no types of their own.
namespace SelleZo.Sequence.Messaging.Serializer { }
namespace SelleZo.Sequence.Messaging.Serialization { }
