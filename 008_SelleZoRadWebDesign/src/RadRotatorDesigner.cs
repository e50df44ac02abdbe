/*
 * Design-time support for a data-bound rotator. It turns on template editing and exposes the
 * component's ItemTemplate as an editable, data-bindable template. It renders through a preview
 * copy and adds the rotator's own action list after the inherited ones.
 */
using System.ComponentModel.Design;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class RadRotatorDesigner : DataBoundControlDesigner
    {
        #region Public properties

        public override bool AllowResize
        {
            get 
            {
                return true;
            }
        }

        #endregion

        #region Public Methods

        public override DesignerActionListCollection ActionLists
        {
            get 
            {
                DesignerActionListCollection actionLists = new DesignerActionListCollection();
                actionLists.AddRange(base.ActionLists);
                actionLists.Add(new RadRotatorDesignerActionList(this, this.Component));
                return actionLists;
            }
        }

        public override void Initialize(System.ComponentModel.IComponent component)
        {
            base.Initialize(component);
            // Runs after base initialization and marks the designer as supporting template
            // editing, which the ItemTemplate group below relies on.
            this.SetViewFlags(ViewFlags.TemplateEditing, true);
        }

        public override TemplateGroupCollection TemplateGroups
        {
            get
            {
                // A new group is appended to the inherited collection on each read of this
                // property, so nothing is cached between calls.
                var originalTemplates = base.TemplateGroups;
                TemplateGroup group = new TemplateGroup("RadRotator Template");

                TemplateDefinition itemTemplateDefinition = new TemplateDefinition(this, "Item Template", this.Component, "ItemTemplate");
                itemTemplateDefinition.SupportsDataBinding = true;
                group.AddTemplateDefinition(itemTemplateDefinition);

                originalTemplates.Add(group);

                return originalTemplates;
            }
        }

        protected override bool UsePreviewControl
        {
            get
            {
                // True makes the design-time HTML come from a temporary copy of the control, so
                // rendering does not touch the instance on the page.
                return true;
            }
        }

        protected override string GetEmptyDesignTimeHtml()
        {
            return CreatePlaceHolderDesignTimeHtml("Edit the Rotator template and choose a DataSource.");
        }

        #endregion
    }
}
