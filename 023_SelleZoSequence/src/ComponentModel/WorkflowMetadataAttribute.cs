using System;
using SelleZo.Sequence.Utility;
using DiagManager = SelleZo.Sequence.Diagnostics.Manager<SelleZo.Sequence.Diagnostics.Componentmodel.CommonConstants>;

namespace SelleZo.Sequence.ComponentModel
{
    ///<summary>
    /// Specifies the workflow metadata.
    ///</summary>
    ///<remarks>
    ///<para>This class cannot be inherited.</para>
    ///</remarks>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class WorkflowMetadataAttribute : Attribute
    {
        /// <summary>
        /// Holds the identifier as text, so no GUID format is checked here; any non-empty string
        /// given to the constructor is kept as is.
        /// </summary>
        private readonly string guid;

        ///<summary>
        /// Initializes a new workflow metadata instance.
        ///</summary>
        public WorkflowMetadataAttribute()
        {
            // Without an explicit identifier the attribute carries the empty GUID in its standard
            // string form, so such classes share one identifier.
            this.guid = System.Guid.Empty.ToString();
        }

        /// <summary>
        /// Initializes a new workflow metadata instance.
        /// </summary>
        /// <param name="guid">A unique workflow guid.</param>
        /// <exception cref="ArgumentNullException"><paramref name="guid"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentExceptionEx"> <paramref name="guid"/> is <see cref="String.Empty"/>.</exception>
        public WorkflowMetadataAttribute(string guid)
        {
            // Null or empty identifiers are rejected here, so only the parameterless constructor
            // yields the empty GUID value.
            Guard.ArgumentNotNullOrEmpty("guid", guid);
            this.guid = guid;
        }

        /// <summary>
        /// Gets the workflow unique identifier.
        /// </summary>
        /// <value>The unique workflow identifier.</value>
        public string Guid
        {
            get { return this.guid; }
        }
    }
}
