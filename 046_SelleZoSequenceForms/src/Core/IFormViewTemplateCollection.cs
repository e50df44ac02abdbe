using System.Collections.Generic;

namespace SelleZo.Sequence.Forms.Core
{
    /// <summary>
    /// View templates that can be looked up by position or by id.
    /// </summary>
    public interface IFormViewTemplateCollection : ICollection<FormViewTemplate>
    {
        /// <summary>
        /// Gets the <see cref="FormViewTemplate"/> with the specified id or guid.
        /// </summary>
        FormViewTemplate this[string idOrGuid] { get; }

        FormViewTemplate this[int index] { get; }
    }
}
