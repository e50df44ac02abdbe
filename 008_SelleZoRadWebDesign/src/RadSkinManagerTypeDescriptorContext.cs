/*
 * Supplies the ITypeDescriptorContext a type editor needs when opened from the RadSkinManager
 * designer. The instance is the component, the property is always its TargetControls, and services
 * come from the component's site, except the editor service, which the designer itself provides.
 * OnComponentChanged does nothing, and OnComponentChanging always allows the change.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Provides type descriptor context for RadSkinManager designer drop down list editor.
    /// </summary>
    internal class RadSkinManagerTypeDescriptorContext : ITypeDescriptorContext
    {
        private IComponent _instance;
        private RadSkinManagerDesigner _designer;


        public RadSkinManagerTypeDescriptorContext(IComponent instance, RadSkinManagerDesigner designer)
        {
            _instance = instance;
            _designer = designer;
        }


        public void OnComponentChanged()
        {

        }


        public IContainer Container
        {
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
            get 
            { 
                return TypeDescriptor.GetProperties(_instance as RadSkinManager)["TargetControls"]; 
            }
        }


        public object GetService(System.Type serviceType)
        {
            // Routing this one service to the designer lets an editor's drop-down be shown through
            // it.
            if (serviceType == typeof(IWindowsFormsEditorService))
            {
                return _designer;
            }

            return _instance.Site.GetService(serviceType);
        }
    }
}
