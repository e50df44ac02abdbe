// Declares the SelleZo.Sequence.Data.Metadata namespace that files name in a using directive;
// it holds no type of its own in this assembly.
namespace SelleZo.Sequence.Data.Metadata
{
}
