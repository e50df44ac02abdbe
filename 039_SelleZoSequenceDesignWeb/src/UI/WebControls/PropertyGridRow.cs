/*
 * Shows one property of the grid's selected object as a table row, with its display name in one
 * cell and an editing control in the other. The row picks that control on first access to its
 * children: a web editor registered for the property if there is one, else a drop-down, text box
 * or read-only item chosen by the property type. Because the row is the ITypeDescriptorContext and
 * IServiceProvider passed to converters and editors, their change notifications reach the owning
 * grid through this row. Services are found through the selected component's designer host first,
 * then through the page.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    public class PropertyGridRow : Control, INamingContainer, ITypeDescriptorContext, IServiceProvider
    {
        /// <summary>
        /// Runs once, before the first row is created or any static member is used, so it has run
        /// before any row asks its descriptor for an editor.
        /// </summary>
        static PropertyGridRow()
        {
            WebUITypeEditor.Initialize();
        }

        private PropertyDescriptor property;
        private PropertyGrid parent;
        private bool requiresPropertyBinding;

        internal PropertyGridRow(PropertyGrid parent, PropertyDescriptor property)
        {
            this.parent = parent;
            this.property = property;
        }

        /// <summary>
        /// Reading Controls first builds the value control, so callers never see an empty
        /// collection just because CreateChildControls has not run yet.
        /// </summary>
        public override ControlCollection Controls
        {
            get
            {
                EnsureChildControls();
                return base.Controls;
            }
        }

        public string Category
        {
            get
            {
                return property.Category;
            }
        }

        public IContainer Container
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The object whose property this row edits; converters and editors given this row as
        /// context read it from here.
        /// </summary>
        public object Instance
        {
            get
            {
                return parent.SelectedObject;
            }
        }

        public PropertyDescriptor PropertyDescriptor
        {
            get
            {
                return property;
            }
        }

        internal PropertyGrid PropertyGrid
        {
            get
            {
                return parent;
            }
        }

        internal bool RequiresPropertyBinding
        {
            get
            {
                return requiresPropertyBinding;
            }
            set
            {
                requiresPropertyBinding = true;
            }
        }

        /// <summary>
        /// Overrides RenderControl rather than Render, so the row writes its own tr and td tags and
        /// base.Render writes only the child value control inside the second cell.
        /// </summary>
        public override void RenderControl(HtmlTextWriter writer)
        {
            writer.Write("<tr>");
            writer.Write("<td class=\"pgPropName\"");
            string displayName = property.DisplayName;
            // The final true asks the writer to HTML-encode the name for the tooltip; a null name
            // yields an empty cell rather than an exception.
            writer.WriteAttribute("title", displayName, true);
            writer.Write(">");
            writer.WriteEncodedText(property.DisplayName ?? String.Empty);
            writer.Write("</td>");
            writer.Write("<td class=\"pgPropValue\">");
            base.Render(writer);
            writer.Write("</td>");
            writer.Write("</tr>");
        }
        
        /// <summary>
        /// Passes on whatever the grid returns for this property, so the grid decides whether the
        /// change may go ahead.
        /// </summary>
        public bool OnComponentChanging()
        {
            return parent.OnPropertyValueChanging(property);
        }
        
        public void OnComponentChanged()
        {
            parent.OnPropertyValueChanged(property);
            // Each RefreshProperties attribute is handled: Repaint refreshes only the grid, All
            // refreshes both grid and view, and other values such as None do nothing.
            foreach (RefreshPropertiesAttribute attribute in property.Attributes.OfType<RefreshPropertiesAttribute>())
            {
                switch (attribute.RefreshProperties)
                {
                    case RefreshProperties.Repaint:
                        parent.OnRefreshGrid();
                        break;
                    case RefreshProperties.All:
                        parent.OnRefreshGrid();
                        parent.OnRefreshView();
                        break;
                }
            }
        }
        
        /// <summary>
        /// When the selected object is a sited component whose site has a designer host, the host's
        /// answer is returned even if it is null; only without a site or host does the lookup fall
        /// back to the page.
        /// </summary>
        public object GetService(Type serviceType)
        {
            if (Instance is System.ComponentModel.IComponent)
            {
                System.ComponentModel.IComponent component = (System.ComponentModel.IComponent)Instance;
                ISite site = component.Site;
                if (site != null)
                {
                    System.ComponentModel.Design.IDesignerHost designer = (System.ComponentModel.Design.IDesignerHost)site.GetService(typeof(System.ComponentModel.Design.IDesignerHost));
                    if (designer != null)
                    {
                        return designer.GetService(serviceType);
                    }
                }
            }
            IServiceProvider provider = Page as IServiceProvider;
            if (provider != null)
            {
                return provider.GetService(serviceType);
            }
            return null;
        }
        
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The property is marked for binding only on the first request; on postbacks the
            // control's state is left as posted.
            if (!Page.IsPostBack)
            {
                RequiresPropertyBinding = true;
            }
        }
        
        protected override void CreateChildControls()
        {
            Control container = null;
            // A registered web editor takes precedence; if the object it creates is not a Control,
            // the row gets no value control.
            var webEditor = GetEditor();
            if (webEditor != null)
            {
                container = webEditor.CreateValueControl(this) as Control;
            }
            else
            {
                try
                {
                    Type propertyType = property.PropertyType;
                    Type nonNullableType = TypeUtil.GetNonNullableType(propertyType);
                    // The order of tests matters: a Boolean, an enum or a property whose converter
                    // offers standard values gets a drop-down even though a Boolean is also
                    // primitive.
                    if (property.Converter.GetStandardValuesSupported(this) || propertyType == typeof(Boolean) || typeof(Enum).IsAssignableFrom(propertyType))
                    {
                        container = new PropertyGridDropDownItem(this);
                    }
                    else if (nonNullableType.IsPrimitive || propertyType == typeof(String) || propertyType == typeof(Guid) || propertyType == typeof(Decimal) || propertyType == typeof(TimeSpan))
                    {
                        container = new PropertyGridTextBoxItem(this);
                    }
                    else if (property.Converter.CanConvertTo(this, typeof(string)))
                    {
                        container = new PropertyGridReadOnlyItem(this);
                    }
                }
                catch
                {
                    container = null;
                }
            }
            if (container != null)
            {
                // The "tb" prefix plus the property name gives the value control a stable ID
                // inside this row's naming container across postbacks.
                container.ID = "tb" + property.Name;
                Controls.Add(container);
            }
        }

        private IWebUITypeEditor GetEditor()
        {
            return (IWebUITypeEditor)property.GetEditor(typeof(IWebUITypeEditor));
        }
    }
}
