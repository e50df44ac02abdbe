/*
 * Supplies the entity data model to the form designer for a given designer host.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using System.ComponentModel.Design;

namespace SelleZo.Sequence.Forms.Design
{
    public interface IDesignTimeDataModelProvider
    {
        EntityDataModel GetDataModel(IDesignerHost designerHost);

        /// <summary>
        /// Returns an edit context and also hands back, through the out parameter, the data model
        /// it belongs to.
        /// </summary>
        IComponentEditContext RequestEditContext(System.ComponentModel.Design.IDesignerHost designerHost, out EntityDataModel dataModel);
    }
}
