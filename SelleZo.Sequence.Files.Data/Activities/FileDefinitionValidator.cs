using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Files.Data.Activities.ComponentModel.Validation
{
    /// <summary>
    /// Validates a file definition: the rules its members carry; each format adds its own checks.
    /// </summary>
    public class FileDefinitionValidator : Validator
    {
        protected internal FileDefinitionValidator(FileDefinition instance)
            : base(instance)
        {
        }
    }
}
