using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;

namespace SelleZo.Sequence.Forms.Design
{
    /// <summary>
    /// Represents the data control extender service.
    /// </summary>
    internal interface IDataControlExtenderService
    {
        /// <summary>
        /// Decides whether a component takes part in data model binding and which smart-tag actions
        /// are offered.
        /// </summary>
        bool IsDataControlExtender(IComponent component);

        bool IsBoundControlApplicable(IComponent component);

        bool IsBindableControlApplicable(IComponent component);
        /// <summary>
        /// Gets designer action lists collection.
        /// </summary>
        /// <param name="component">Control instance to gather action lists for.</param>
        /// <param name="actionLists">Collection of designer action lists.</param>
        void GetComponentDesignerActions(IComponent component, DesignerActionListCollection actionLists);
        /// <summary>
        /// Connect and disconnect are run from the auto-managed data-bound action list.
        /// </summary>
        void ConnectToDataModel(IComponent component);
        void DisconnectFromDataModel(IComponent component);
        bool IsDataModelApplicable(IComponent component);
    }
}
