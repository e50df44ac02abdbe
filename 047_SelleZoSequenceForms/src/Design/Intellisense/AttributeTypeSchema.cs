/*
 * Type schema for attribute values, adding nothing to TypeSchema.
 */
using System;

namespace SelleZo.Sequence.Forms.Design.Intellisense
{
    internal class AttributeTypeSchema : TypeSchema
    {
        #region Constructors

        internal AttributeTypeSchema(Type type)
            : base(type)
        {
        }

        #endregion
    }
}
