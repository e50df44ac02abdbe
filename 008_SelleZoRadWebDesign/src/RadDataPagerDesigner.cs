/*
 * Design-time designer for the data pager. It adds the pager action list to the base smart tags
 * and turns on template editing. It exposes one template group for each template page field in the
 * pager's Fields collection. It also opens the pager-fields collection editor, acting as that
 * editor's Windows Forms editor service so the editor's dialogs are shown through the host's
 * IUIService.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class RadDataPagerDesigner : System.Web.UI.Design.ControlDesigner, System.Windows.Forms.Design.IWindowsFormsEditorService
    {

        #region Fields

        /// <summary>
        /// Set in Initialize; it is null if the component is not a RadDataPager.
        /// </summary>
        RadDataPager dataPager = null;

        #endregion

        #region Properties

        public override System.ComponentModel.Design.DesignerActionListCollection ActionLists
        {
            get
            {
                // A new collection is built on every read, with the base lists first and a new
                // pager action list last.
                System.ComponentModel.Design.DesignerActionListCollection col = new System.ComponentModel.Design.DesignerActionListCollection();
                col.AddRange(base.ActionLists);
                col.Add(new RadDataPagerActionList(this));
                return col;
            }
        }
        #endregion

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);

            dataPager = component as RadDataPager;
            // Without this flag the template groups below would not be offered for editing.
            SetViewFlags(System.Web.UI.Design.ViewFlags.TemplateEditing, true);
        }


        public override System.Web.UI.Design.TemplateGroupCollection TemplateGroups
        {
            get
            {
                System.Web.UI.Design.TemplateGroupCollection collection = base.TemplateGroups;

                // Each template page field gets its own group, so two such fields produce two
                // groups that share the name "PagerTemplateField".
                foreach (RadDataPagerField field in ((RadDataPager)Component).Fields)
                {
                    if (field is RadDataPagerTemplatePageField)
                    {
                        System.Web.UI.Design.TemplateGroup group = new System.Web.UI.Design.TemplateGroup("PagerTemplateField");
                        // The definition binds to the "PagerTemplate" property of that field
                        // object, not of the pager.
                        System.Web.UI.Design.TemplateDefinition definition = new System.Web.UI.Design.TemplateDefinition(this,
                            "PagerTemplate", field, "PagerTemplate");
                        group.AddTemplateDefinition(definition);
                        collection.Add(group);
                    }
                }
                return collection;
            }
        }

        public void ShowRadDataPagerFieldsCollectionEditor()
        {
            RadDataPagerFieldsEditorForm fieldsEditor = new RadDataPagerFieldsEditorForm(typeof(RadDataPagerFieldCollection), Component);
            // The same context object is passed as both the type descriptor context and the
            // service provider for the editor.
            var context = new RadDataPagerTypeDescriptorContext(Component, this);
            try
            {
                // Any exception thrown while the editor runs is caught here and is not passed on
                // to the caller.
                fieldsEditor.EditValue(context, context, dataPager.Fields);
            }
            catch (Exception)
            {
            }
        }


        #region IWindowsFormsEditorService

        #region Methods

        /// <summary>
        /// The drop-down members do nothing; only ShowDialog is used by the collection editor.
        /// </summary>
        public void CloseDropDown()
        {
        }

        public void DropDownControl(System.Windows.Forms.Control control)
        {
        }

        public System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.Form dialog)
        {
            // Shows the dialog through the site's IUIService, so it is parented and styled by the
            // design host.
            return ((System.Windows.Forms.Design.IUIService)this.Component.Site.GetService(typeof(System.Windows.Forms.Design.IUIService))).ShowDialog(dialog);
        }

        #endregion

        #endregion
    }
}
