using System.Linq;

namespace SelleZo.Sequence.Forms
{
    /// <summary>
    /// Holds one FormInstance for the life of the object; there is no setter, so callers change
    /// values on the instance itself rather than replacing it.
    /// </summary>
    public class FormDataSourceUpdateArguments
    {
        /// <summary>
        /// Contains read/write data of the current item.
        /// - To receive updated data from client new values have to be assigned in this object.
        /// When the request reaches the server it contains the new data.
        /// </summary>
        private FormInstance data;

        /// <summary>
        /// Ctor
        /// </summary>
        public FormDataSourceUpdateArguments(FormInstance data)
        {
            // Stored as given, without a null check or copy.
            this.data = data;
        }

        /// <summary>
        /// Contains read/write data of the current item.
        /// - To receive updated data from client new values have to be assigned in this object.
        /// When the request reaches the server it contains the new data.
        /// </summary>
        public FormInstance Data { get { return data; } }
    }
}
