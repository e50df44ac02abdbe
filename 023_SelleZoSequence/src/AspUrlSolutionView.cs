using System;
using System.ComponentModel;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Solution info for applications using <c>HttpRuntime</c>. The <see cref="VirtualPath"/> is used to
    /// determine the physical address of the solution folder. For internal use only!
    /// </summary>
    [Serializable]
    public class AspUrlSolutionView : SolutionView
    {
        #region Constructors

        /// <summary>
        /// Ctor for deserialization. For internal use only!
        /// </summary>
        public AspUrlSolutionView()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the virtual path to the solution. For internal use only!
        /// </summary>
        [Browsable(false)]
        public String VirtualPath
        {
            // The key must match in the getter and the setter.
            get { return this.Get<String>("VirtualPath"); }
            set { this.Set<String>("VirtualPath", value); }
        }

        #endregion
    }
}
