/*
 * Adapts a form-loader control for the form designer. It exposes VirtualPath as a basic property
 * labelled "Virtual Path" and rewrites the user-control edit action list. When the path resolves
 * to a form view template whose form is a form activity, the Edit item gets a client-side script
 * that opens the form editor. In every other case, all items of that list are hidden. Other action
 * lists go through the base filtering unchanged.
 */
namespace SelleZo.Sequence.Forms.Web.UI.Design.Adapters
{
    using System.Collections;
    using System.ComponentModel.Design;
    using System.Web.Hosting;
    using System.Web.UI;
    using SelleZo.Sequence.Forms.Activities;
    using SelleZo.Sequence.Forms.Core;
    using SelleZo.Sequence.Forms.Design;
    using SelleZo.Sequence.Forms.Design.Adapters;

    public class FormLoaderControlDesignerAdapter : WebControlDesignerAdapter
    {
        public FormLoaderControlDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {
        }

        protected override void FilterBasicProperties(IDictionary properties)
        {
            base.FilterBasicProperties(properties);

            MarkAsBasicUIProperty("VirtualPath", "Virtual Path", properties);
        }

        protected override DesignerActionListWrapper FilterActionList(DesignerActionList actionList)
        {
            // The list is matched by its full type name string, so only that nested action list
            // type is rewritten.
            if (actionList.GetType().FullName == "System.Web.UI.Design.UserControlDesignerEx+EditUserControlActionList")
            {
                string vPath = ((FormLoaderControl)Control).VirtualPath;

                if (!string.IsNullOrEmpty(vPath))
                {
                    // Resolves the loader's path relative to the root designer's DocumentUrl, the
                    // document being designed.
                    VirtualFile file = HostingEnvironment.VirtualPathProvider.GetFile(HostingEnvironment.VirtualPathProvider.CombineVirtualPaths(RootDesigner.DocumentUrl, vPath));

                    if (file != null)
                    {
                        IFormViewTemplate viewTemplate = AspFormsRuntime.VirtualPathProvider.GetFormViewTemplate(file);

                        if (viewTemplate != null && viewTemplate.FormTemplate.Form is IFormActivity)
                        {
                            SelleZo.Sequence.Activity formActivity = viewTemplate.FormTemplate.Form as SelleZo.Sequence.Activity;

                            return new DesignerActionListWrapper(actionList, item =>
                            {
                                // Only the Edit method item gets the script; every other item
                                // passes through as it is.
                                if ((item is DesignerActionMethodItem) &&
                                    (((DesignerActionMethodItem)item).MemberName == "Edit"))
                                {
                                    // Passes the workflow id, the activity id and the view
                                    // template name, in that order, to openNewFormEditor.
                                    item.Properties["OnClientEvent"] =
                                        string.Format("javascript:openNewFormEditor('{0}','{1}','{2}')", formActivity.Workflow.Id, formActivity.Id, viewTemplate.Name);
                                }

                                return item;
                            });
                        }
                    }
                }

                // An invalid path yields an empty action list to avoid unwanted item events.
                return new DesignerActionListWrapper(actionList, item =>
                {
                    return null;
                });
            }

            return base.FilterActionList(actionList);
        }
    }
}
