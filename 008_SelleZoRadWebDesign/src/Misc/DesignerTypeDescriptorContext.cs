using System;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// The context a control's collection editor runs in when its designer opens it: the control,
    /// its collection property, the site's services, and the designer itself as the editor
    /// service, so the editor's dialogs are shown through the designer.
    /// </summary>
    internal class DesignerTypeDescriptorContext : ITypeDescriptorContext
    {
        private readonly IComponent instance;
        private readonly IWindowsFormsEditorService designer;
        private readonly string propertyName;

        public DesignerTypeDescriptorContext(IComponent instance, IWindowsFormsEditorService designer, string propertyName)
        {
            this.instance = instance;
            this.designer = designer;
            this.propertyName = propertyName;
        }

        public IContainer Container
        {
            get { return instance.Site != null ? instance.Site.Container : null; }
        }

        public object Instance
        {
            get { return instance; }
        }

        public PropertyDescriptor PropertyDescriptor
        {
            get { return TypeDescriptor.GetProperties(instance)[propertyName]; }
        }

        public void OnComponentChanged()
        {
        }

        public bool OnComponentChanging()
        {
            return true;
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(IWindowsFormsEditorService))
            {
                return designer;
            }
            return instance.Site != null ? instance.Site.GetService(serviceType) : null;
        }
    }

    /// <summary>The context of the grid's column editor.</summary>
    internal class RadGridTypeDescriptorContext : DesignerTypeDescriptorContext
    {
        public RadGridTypeDescriptorContext(IComponent instance, RadGridDesigner designer)
            : base(instance, designer, "MasterTableView")
        {
        }
    }

    /// <summary>The context of the filter's field editor collection editor.</summary>
    internal class RadFilterTypeDescriptorContext : DesignerTypeDescriptorContext
    {
        public RadFilterTypeDescriptorContext(IComponent instance, RadFilterDesigner designer)
            : base(instance, designer, "FieldEditors")
        {
        }
    }

    /// <summary>The context of the data pager's field collection editor.</summary>
    internal class RadDataPagerTypeDescriptorContext : DesignerTypeDescriptorContext
    {
        public RadDataPagerTypeDescriptorContext(IComponent instance, RadDataPagerDesigner designer)
            : base(instance, designer, "Fields")
        {
        }
    }
}
