/*
 * Base schema wrapping a Type; Name gives the type's simple name without namespace. The type is
 * not checked, so a null type makes Name throw.
 */
using System;

namespace SelleZo.Sequence.Forms.Design.Intellisense
{
  
    internal class TypeSchema
    {
        #region Fields

        private Type type;

        #endregion

        #region Constructors

        public TypeSchema(Type type)
        {
            this.type = type;
        }

        #endregion

        #region Properties

        public Type Type
        {
            get { return type; }
        }

        public string Name
        {
            get { return type.Name; }
        }

        #endregion
    }
}
