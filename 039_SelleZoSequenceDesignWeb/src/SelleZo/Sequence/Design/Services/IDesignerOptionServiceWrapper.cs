/*
 * Extends IDesignerOptionService with getters for the workflow, form and data model designer
 * options.
 */
#region NS

using System.ComponentModel.Design;

#endregion NS

namespace SelleZo.Sequence.Design.Services
{
    public interface IDesignerOptionServiceWrapper : IDesignerOptionService
	{
        DesignerOptionServiceBase GetWorkflowDesigner();
        DesignerOptionServiceBase GetFormDesigner();
        DesignerOptionServiceBase GetDataModelDesigner();
	}
}
