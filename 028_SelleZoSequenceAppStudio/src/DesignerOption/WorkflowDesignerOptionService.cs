/*
 * Provides the workflow designer's option service. Its base is constructed with the key
 * "AppStudio" and is given a new WorkflowDesignerOptions instance as its options object. Each
 * property name is checked against OnSaveDesignerOptionsProperty to decide whether it is saved.
 */
#region Using Directives

using System;
using System.Web;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Web.Script.Services;

using SelleZo.Sequence.Design.Web.UI.Shell;
using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Design;

#endregion

namespace SelleZo.Sequence.AppStudio.DesignerOption
{
    #region WorkflowDesignerOptionService

    [Serializable]
    public class WorkflowDesignerOptionService : DesignerOptionServiceBase
    {
        public WorkflowDesignerOptionService()
            : base("AppStudio")
        { }

        #region DesignerOptionServiceBase Members

        protected override DesignerOptions CreateDesignerOption()
        {
            return new WorkflowDesignerOptions();
        }

		protected override bool OnSaveDesignerOptionsProperty(string propertyName)
		{
		    // True only for these three names, so every other option, including DisplayMode and
		    // Zoom, is answered false.
		    return propertyName == "LinkStyle" ||
                propertyName == "HideActivitiesPane" ||
                propertyName == "HidePropertiesPane";
		}

		#endregion
	}

	#endregion
}
