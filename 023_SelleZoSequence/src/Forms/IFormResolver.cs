/*
 * Supplies a Form on demand through its single parameterless ResolveForm method.
 */
namespace SelleZo.Sequence.Forms
{
    public interface IFormResolver
    {
		Form ResolveForm();
    }
}
