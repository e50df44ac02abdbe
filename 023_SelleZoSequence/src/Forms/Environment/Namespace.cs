// Declares the SelleZo.Sequence.Forms.Environment namespace that files name in a using directive;
// it holds no type of its own in this assembly.
namespace SelleZo.Sequence.Forms.Environment
{
}
