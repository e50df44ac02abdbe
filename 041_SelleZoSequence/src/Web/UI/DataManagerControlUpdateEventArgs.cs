using System.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.UI
{
    /// <summary>
    /// Represents the output parameters for the <see cref="DataManagerControl.DataContextManagerUpdating"/> event.
    /// </summary>
    public sealed class DataManagerControlUpdateEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Only created inside this assembly. Handlers set the inherited Cancel to skip the submit
        /// and the Updated event entirely.
        /// </summary>
        internal DataManagerControlUpdateEventArgs()
        { 
        }
    }
}
