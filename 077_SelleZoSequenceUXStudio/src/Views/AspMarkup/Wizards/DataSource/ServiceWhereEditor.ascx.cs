/*
 * Adapts the editor view interface to a child ParametersList: Parameters comes from that list, and
 * AutoGen always reports true.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource {
    public class ServiceWhereEditor : UserControl, IEntityDataSourceServiceEditorView {
        /// <summary>
        /// Stored and returned exactly as given; it is not passed on to ParametersList.
        /// </summary>
        private IDictionary<string, Type> availableParameters;
        protected ParametersList ParametersList;

        ParameterCollection IEntityDataSourceServiceEditorView.Parameters
        {
            get { return ParametersList.Parameters; }
        }

        IDictionary<string, Type> IEntityDataSourceServiceEditorView.AvailableParameters
        {
            get { return availableParameters; }
            set { availableParameters = value; }
        }

        bool IEntityDataSourceServiceEditorView.AutoGen
        {
            get { return true; }
        }
    }
}
