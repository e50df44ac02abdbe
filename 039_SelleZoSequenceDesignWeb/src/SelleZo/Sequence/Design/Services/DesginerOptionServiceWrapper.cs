using System.ComponentModel.Design;
using SelleZo.Sequence.Design.Services.Providers;
using SelleZo.Sequence.ManagementService.Contracts.Data;
using SelleZo.Sequence.ManagementService.Contracts.Responses;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Services
{
    /// <summary>
    /// Adapts designer options, looked up by page name, to the IDesignerOptionService interface.
    /// </summary>
    public class DesginerOptionServiceWrapper : WorkflowEngineService, IDesignerOptionServiceWrapper, IDesignerOptionService
    {
        #region Public Methods
        /// <summary>
        /// Gets the Workflow designer aka AppStudio page
        /// </summary>
        public DesignerOptionServiceBase GetWorkflowDesigner()
        {
            return GetDesigner("AppStudio");
        }
        /// <summary>
        /// Gets the Form designer aka UxStudio
        /// </summary>
        public DesignerOptionServiceBase GetFormDesigner()
        {
            return GetDesigner("UXStudio");
        }
        /// <summary>
        /// Gets the Datamodel designer aka Datamodel studio
        /// </summary>
        public DesignerOptionServiceBase GetDataModelDesigner()
        {
            return GetDesigner("DataModelDesigner");
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Gets the designer based on the page name
        /// </summary>
        /// <param name="pageName">i.e: AppStudio, UXStudio or DataModelDesigner</param>
        private DesignerOptionServiceBase GetDesigner(string pageName)
        {
            return DesignerOptionProvider.GetDesigner(pageName);
        }
        #endregion
        public object GetOptionValue(string pageName, string valueName)
        {
            var designer = this.GetDesigner(pageName);

            if (designer != null)
            {
                // An unrecognized page name returns null, which cannot be told apart from an
                // option whose stored value is null.
                return designer.GetOptionValue(valueName);
            }

            return null;
        }

        public void SetOptionValue(string pageName, string valueName, object value)
        {
            var designer = this.GetDesigner(pageName);

            if (designer != null)
            {
                // A set call for an unrecognized page name is ignored without any error.
                designer.SetOptionValue(valueName, value);
            }
        }

    }
}
