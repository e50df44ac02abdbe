using System;
using SelleZo.Sequence.Design.Services;

namespace SelleZo.Sequence.Extensions.Design.DataModel.DesignerOption
{
    /// <summary>
    /// Represents the designer options for the data model designer
    /// </summary>
    [Serializable]
    public class DataModelDesignerOptions : DesignerOptions
    {
        /// <summary>
        /// Defaults to false when no value has been stored under this name, so options saved before
        /// the flag existed read as basic mode.
        /// </summary>
        public bool UseAdvancedMode
        {
            get { return base.Get(nameof(UseAdvancedMode), false); }
            set { base.Set(nameof(UseAdvancedMode), value); }
        }
    }

    /// <summary>
    /// Represents the DataModelDesignerOption service implementation.
    /// </summary>
    [Serializable]
    public class DataModelDesignerOptionService : DesignerOptionServiceBase
    {
        /// <summary>
        /// Constructs the DataModelDesignerOptionService
        /// </summary>
        public DataModelDesignerOptionService()
            : base("DataModelDesigner")
        {
        }

        /// <summary>
        /// Create a designer option
        /// </summary>
        /// <returns></returns>
        protected override DesignerOptions CreateDesignerOption()
        {
            // The base service builds its options through this override, so every option object it
            // hands out is a DataModelDesignerOptions.
            return new DataModelDesignerOptions();
        }
    }
}
