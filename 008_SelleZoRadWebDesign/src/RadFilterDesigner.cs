/*
 * Designer for RadFilter that adds the filter's smart-tag action list and opens the field-editor
 * collection dialog. It also implements IWindowsFormsEditorService. ShowDialog shows forms through
 * the site's IUIService, while the drop-down members do nothing.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Web.UI.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class RadFilterDesigner : System.Web.UI.Design.ControlDesigner, IWindowsFormsEditorService
    {
        #region Vars

        /// <summary>
        /// Set in Initialize. Stays null if the component is not a RadFilter.
        /// </summary>
        private RadFilter radFilter;

        #endregion

        /// <summary>
        /// Register a custom action list with the radfilter designer. 
        /// </summary>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                // A new collection is built on every access: the base lists first, then a new
                // RadFilterActionList bound to this designer.
                var result = new DesignerActionListCollection();
                result.AddRange(base.ActionLists);
                result.Add(new RadFilterActionList(this));
                return result;
            }
        }

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);

            radFilter = component as RadFilter;
        }

        public void ShowRadFilterFieldsCollectionEditor()
        {
            var editor = new RadFilterDataFieldEditorForm(typeof(RadFilterDataFieldEditorCollection), Component);
            // The context object is passed as both the type-descriptor context and the service
            // provider.
            var context = new RadFilterTypeDescriptorContext(Component, this);
            try
            {
                // Edits the filter's FieldEditors collection. Any exception from the dialog is
                // caught and ignored, so a failure closes silently.
                editor.EditValue(context, context, radFilter.FieldEditors);
            }
            catch (Exception)
            {
            }
        }

        #region Implementation of IWindowsFormsEditorService

        /// <summary>
        /// Intentionally empty, as is DropDownControl below: this designer supports modal dialogs
        /// only.
        /// </summary>
        public void CloseDropDown()
        {
        }

        public void DropDownControl(Control control)
        {
        }

        public DialogResult ShowDialog(Form dialog)
        {
            // Resolves the UI service from the component's site each time; this requires the
            // component to be sited.
            var uis = (IUIService) Component.Site.GetService(typeof(IUIService));
            return uis.ShowDialog(dialog);
        }

        #endregion
    }
}
