/*
 * Abstract base giving each definition a fixed string Id, either newly generated or supplied,
 * while subclasses provide its name, description and type.
 */
using System;

namespace SelleZo.Sequence.SAPConnector.Models
{
    internal abstract class DefinitionBase
    {
        internal DefinitionBase()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each new definition gets a
            // unique compact Id.
            this.Id = Guid.NewGuid().ToString("N");
        }

        internal DefinitionBase(string id)
        {
            this.Id = id;
        }

        public string Id { get; private set; }
        public abstract string Name { get; set; }
        public abstract string Description { get; set; }
        public abstract DefinitionType Type { get; }
    }
}
