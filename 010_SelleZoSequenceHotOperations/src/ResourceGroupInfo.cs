using System;

namespace SelleZo.Sequence.HotOperations
{
    /// <summary>
    /// Plain serializable carrier for group id, name and path. Path is filled only by
    /// GetResourcesInfo.
    /// </summary>
    [Serializable]
    public class ResourceGroupInfo
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ResourceGroupInfo class.
        /// </summary>
        public ResourceGroupInfo() { }

        #endregion

        /// <summary>
        /// Gets the unique resource group Id provided by the back end system (for example a Obs Group ID).
        /// </summary>
        public int Id { get; set; }
        
        /// <summary>
        /// Gets the name of the resource group.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the path to the resource group from root group
        /// </summary>
        public string Path { get; set; }
    }
}
