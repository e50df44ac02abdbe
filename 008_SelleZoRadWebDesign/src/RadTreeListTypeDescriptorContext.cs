/*
 * Stands in as the type-descriptor context when the tree list's Columns property is edited from
 * the designer. It fixes the instance and the descriptor to that control, answers requests for the
 * forms editor service with the designer, and forwards every other service request to the
 * control's site.
 */
namespace SelleZo.Rad.Web.Design
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Reflection;
    using SelleZo.Rad.Web.UI;
    using System.Windows.Forms.Design;
    using System.Windows.Forms;


    internal class RadTreeListTypeDescriptorContext : ITypeDescriptorContext
    {

        private IComponent _instance;

        private RadTreeListDesigner _designer;


        public RadTreeListTypeDescriptorContext(IComponent instance, RadTreeListDesigner designer)
        {
            this._instance = instance;

            this._designer = designer;
        }

        #region ITypeDescriptorContext Members

        /// <summary>
        /// Change notifications do nothing here, and OnComponentChanging always reports that the
        /// change may go ahead.
        /// </summary>
        public void OnComponentChanged()
        { }

        public IContainer Container
        {
            // Requires the instance to be sited; Container and GetService both go through its
            // Site.
            get { return _instance.Site.Container; }
        }

        public bool OnComponentChanging()
        {
            return true;
        }

        public object Instance
        {
            get { return _instance; }
        }

        public PropertyDescriptor PropertyDescriptor
        {
            // Always describes the "Columns" property of the tree list, whatever property is being
            // edited.
            get { return TypeDescriptor.GetProperties(_instance as RadTreeList)["Columns"]; }
        }

        #endregion

        #region IServiceProvider Members

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(IWindowsFormsEditorService))
            {
                // The RadTreeListDesigner itself is returned as the editor service, so dialogs
                // opened through this context go through the designer.
                return _designer;
            }

            return _instance.Site.GetService(serviceType);
        }
        #endregion
    }
}
