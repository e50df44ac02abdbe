/*
 * Supplies the entity data model for a form being designed. It wraps the given designer host in a
 * ComponentDesignerHost and reads the model from the form of the root form view template. Both
 * interface methods follow that path; the second also asks the wrapper for an edit context and
 * returns it alongside the model.
 */
using System;
using System.ComponentModel.Design;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Design;
using IDesignerHost = System.ComponentModel.Design.IDesignerHost;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Services
{
    [Serializable]
    internal sealed class AspMarkupDesignTimeDataModelProvider : IDesignTimeDataModelProvider
    {
        #region IDesignTimeDataModelProvider Members

        EntityDataModel IDesignTimeDataModelProvider.GetDataModel(IDesignerHost designerHost)
        {
            var virtualDesignerHost = new ComponentDesignerHost(null, designerHost);
            // The cast throws InvalidCastException if the designed root component is not an
            // IFormViewTemplate.
            var formViewTemplate = (IFormViewTemplate) virtualDesignerHost.Designer.Component;
            return formViewTemplate.FormTemplate.Form.DataModel;
        }

        IComponentEditContext IDesignTimeDataModelProvider.RequestEditContext(IDesignerHost designerHost, out EntityDataModel dataModel)
        {
            var virtualDesignerHost = new ComponentDesignerHost(null, designerHost);
            var editContext = virtualDesignerHost.RequestEditContext(out IFormViewTemplate formViewTemplate);
            dataModel = formViewTemplate.FormTemplate.Form.DataModel;
            return editContext;
        }

        #endregion
    }
}
