using SelleZo.Sequence.Forms.Core;

namespace SelleZo.Sequence.Forms.Activities
{
    /// <summary>
    /// An activity whose user step is a form of this assembly (form and task activities); the
    /// controllers pick the form controller for activities of these types.
    /// </summary>
    public interface IFormActivity : IFormDefinition
    {
    }
}
