namespace SelleZo.Sequence.Design.Services.ComponentModel
{
    /// <description>
    /// Class <c>Cm</c> is used as place holder for frequently used 
    /// constant strings and commonly used values.
    /// </description>
    public sealed class Cm
    {
        /// <summary>
        /// Defines constant value for web workflow designer option.
        /// </summary>
        public const string WorkflowDesignerName = "AppStudio";

        /// <summary>
        /// Defines constant value for form designer option.
        /// </summary>
        public const string FormDesignerName = "UXStudio";

        /// <summary>
        /// Defines constant value for data model designer option.
        /// </summary>
        public const string DataModelDesignerName = "DataModelDesigner";

        /// <summary>
        /// Defines constant value for analytics publish designer option.
        /// </summary>
        public const string AnalyticsPublishDesignerName = "AnalyticsPublishDesigner";
    }
}
