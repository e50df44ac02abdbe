/*
 * Describes a form by its id, name, entity data model and template.
 */
using System;

using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Forms.Core
{
    public interface IFormDefinition
    {
        Guid Id { get; }

        string Name { get; }

        EntityDataModel DataModel { get; }

        IFormTemplate Template { get; }
    }
}
