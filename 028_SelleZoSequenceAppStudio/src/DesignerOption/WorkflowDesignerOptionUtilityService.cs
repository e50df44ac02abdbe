/*
 * Script-callable web service that reads and writes single designer option values for the current
 * workflow designer page, and records which toolbox category is active. Each method resolves the
 * page name anew through the designer option wrapper and passes storage to the inherited
 * GetOptionValue and SetOptionValue, with session state enabled.
 */
#region Using Directives

using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Script.Services;
using SelleZo.Sequence.Design.Web.UI.Shell;
using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Design;

#endregion

namespace SelleZo.Sequence.AppStudio.DesignerOption
{
    #region WorkflowDesignerOptionUtilityService

    [WebService(Namespace = "http://vendor.example/sequence/2012/01/Design/Option")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ScriptService]
    public class WorkflowDesignerOptionUtilityService : DesignerOptionService
    {
        #region Web Methods
        [WebMethod(EnableSession = true)]
        public void SetWorkflowDesignerOptionValue(string valueName, object value)
        {
            base.SetOptionValue(this.PageName, valueName, value);
        }

        [WebMethod(EnableSession = true)]
        public object GetWorkflowDesignerOptionValue(string valueName)
        {
            return base.GetOptionValue(this.PageName, valueName);
        }

        [WebMethod(EnableSession = true)]
        public void SaveCategoryState(string categoryName, bool active)
        {
            // The stored Categories value must be a ToolboxCategoryStateCollection; a value of
            // another type makes the cast throw.
            ToolboxCategoryStateCollection categories = (ToolboxCategoryStateCollection)base.GetOptionValue(this.PageName, "Categories");
            var state = categories[categoryName];
            // Every category is set inactive first, so afterwards only the named one can be
            // active, and when active is false none is.
            categories.ToList().ForEach(c => c.Active = false);
            if (state == null)
            {
                // A name that is not yet stored is added with true as its second flag and the
                // passed active flag as its third.
                state = new ToolboxCategoryState(categoryName, true, active);
                categories.Add(state);
            }
            else
            {
                state.Active = active;
            }

            // Writing the collection back stores the changed states under the same page name.
            base.SetOptionValue(this.PageName, "Categories", categories);
        }

        #endregion

        private string PageName
        {
            get
            {
                return this.DesignerOptionServiceWrapper.GetWorkflowDesigner().PageName;
            }
        }
    } 
    #endregion
}
