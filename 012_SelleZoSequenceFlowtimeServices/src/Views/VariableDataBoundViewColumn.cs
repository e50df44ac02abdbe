/*
 * A data-bound column built for a variable; it always serializes IsVariable as true, and assigning
 * the property has no effect.
 */
using System;

using System.Runtime.Serialization;

namespace SelleZo.Sequence.Flowtime.Services.Views
{
    [DataContract]
    public class VariableDataBoundViewColumn : DataBoundViewColumn
    {
        #region Constructors

        public VariableDataBoundViewColumn()
        {
        }

        /// <summary>
        /// The base constructor sets DataField to the name, and caption becomes the display
        /// caption.
        /// </summary>
        public VariableDataBoundViewColumn(string name, Type type, string caption)
            : base(name, type)
        {
            this.Caption = caption;
        }

        #endregion

        [DataMember]
        public bool IsVariable
        {
            get
            {
                return true;
            }
            set
            {
            }
        }
    }
}
