namespace SelleZo.Sequence.Forms.Design
{
    using System;
    using System.ComponentModel.Design;

    /// <summary>
    /// The action list of a templated control that starts and ends template editing: its
    /// TemplateGroup item is set to the display name of a template group (or of one of its
    /// templates) to edit that group, its EndTemplateEditing item returns to the control's view.
    /// </summary>
    internal sealed class TemplateEditingActionList : DesignerActionList
    {
        private readonly TemplateEditingUI templateEditingUI;

        internal TemplateEditingActionList(TemplateEditingUI templateEditingUI)
            : base(templateEditingUI.Designer == null ? null : templateEditingUI.Designer.Component)
        {
            this.templateEditingUI = templateEditingUI;
        }

        /// <summary>
        /// Gets or sets the display name of the item being edited; empty outside template mode.
        /// </summary>
        public string TemplateGroup
        {
            get
            {
                if (!templateEditingUI.InTemplateMode)
                {
                    return String.Empty;
                }
                return new TemplateItem(templateEditingUI.TemplateGroupIndex, -1).GetDisplayName(templateEditingUI);
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    templateEditingUI.ExitTemplateMode();
                    return;
                }
                foreach (TemplateItem item in templateEditingUI.TemplateItems)
                {
                    if (String.Equals(item.GetDisplayName(templateEditingUI), value, StringComparison.Ordinal))
                    {
                        templateEditingUI.EnterTemplateMode(item);
                        return;
                    }
                }
            }
        }

        public void EndTemplateEditing()
        {
            templateEditingUI.ExitTemplateMode();
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();
            if (templateEditingUI.Designer == null)
            {
                return items;
            }
            DesignerActionPropertyItem groupItem = new DesignerActionPropertyItem("TemplateGroup", "Edit Templates");
            groupItem.Properties.Add(DesignerActionListWrapper.SafeDesignerActionItemPropertyKey, true);
            items.Add(groupItem);
            if (templateEditingUI.InTemplateMode)
            {
                DesignerActionMethodItem endItem = new DesignerActionMethodItem(this, "EndTemplateEditing", "End Template Editing");
                endItem.Properties.Add(DesignerActionListWrapper.SafeDesignerActionItemPropertyKey, true);
                items.Add(endItem);
            }
            return items;
        }
    }
}
