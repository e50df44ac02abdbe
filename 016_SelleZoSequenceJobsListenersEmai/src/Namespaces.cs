// Namespaces that the part's files import and that hold nothing the files use.
namespace SelleZo.Diagnostics
{
}

namespace SelleZo.Sequence.Jobs.Listeners.Email.Dispatch.Protocol
{
}
