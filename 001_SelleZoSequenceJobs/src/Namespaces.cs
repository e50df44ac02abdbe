// A namespace that the part's files import and that holds nothing the files use.
namespace SelleZo.Sequence.Jobs.ObjectModel
{
}
