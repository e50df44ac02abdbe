using System;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// Holds the name of one property used as a category by a visual translator; stored through the
    /// element's Get and Set storage.
    /// </summary>
    [Serializable]
    public sealed class TranslatorCategoryProperty : DataStreamElement
    {
        /// <summary>
        /// Gets or sets the category property.
        /// </summary>
        /// <value>
        /// The category property.
        /// </value>
        public string CategoryProperty
        {
            get { return Get<string>("CategoryProperty"); }
            set { Set("CategoryProperty", value); }
        }
    }
}
