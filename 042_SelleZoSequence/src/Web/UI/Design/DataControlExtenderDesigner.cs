/*
 * Designer for DataControlExtender components. At design time it draws a placeholder and hides the
 * ID and EnableViewState properties from the property grid. It also hides itself from the design
 * surface once the extender's TargetControlID names a Control that sits in the same design
 * container.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Web.UI;
using System.Web.UI.Design;

namespace SelleZo.Sequence.Web.UI.Design
{
    public class DataControlExtenderDesigner : ControlDesigner
    {
        #region Methods 

        /// <summary>
        /// The extender is hidden only while its target can be resolved. An empty TargetControlID,
        /// a missing site or container, or an ID that names something other than a Control all fall
        /// back to the base visibility.
        /// </summary>
        protected override bool Visible
        {
            get
            {
                return HasTargetControl() ? false : base.Visible;
            }
        }

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // Design-time HTML is deferred until the design surface has finished loading. This
            // matters because the visibility check looks up the target among the container's
            // components, which may not all exist earlier.
            SetViewFlags(ViewFlags.DesignTimeHtmlRequiresLoadComplete, true);
        }

        public override string GetDesignTimeHtml()
        {
            return CreatePlaceHolderDesignTimeHtml();
        }

        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);

            // The descriptors stay in the dictionary, so the values are still there; they are only
            // no longer browsable in the property grid.
            HideProperty("ID", properties);
            HideProperty("EnableViewState", properties);
        }

        void HideProperty(string propertyName, IDictionary properties)
        {
            // A name missing from the dictionary yields null and is skipped, so hiding an absent
            // property does nothing.
            var property = (PropertyDescriptor)properties[propertyName];
            if (property != null)
                properties[propertyName] = TypeDescriptor.CreateProperty(property.ComponentType, property, BrowsableAttribute.No);
        }


        #endregion

        private DataControlExtender DataControlExtender
        {
            // The direct cast means the designer is meant to be attached to a DataControlExtender
            // component.
            get { return (DataControlExtender)this.Component; }
        }

        bool HasTargetControl()
        {
            return GetTargetControl() != null;
        }

        Control GetTargetControl()
        {
            DataControlExtender extender = this.DataControlExtender;
            if (extender != null)
            {
                string targetControlId = extender.TargetControlID;
                if (!string.IsNullOrEmpty(targetControlId))
                {
                    ISite site = extender.Site;
                    if (site != null)
                    {
                        IContainer container = site.Container;
                        if (container != null)
                        {
                            ComponentCollection components = container.Components;
                            if (components != null)
                            {
                                // The lookup is by component name within the site's container. The
                                // 'as' cast returns null when the named component exists but is
                                // not a Control.
                                return components[targetControlId] as Control;
                            }
                        }
                    }
                }
            }

            return null;
        }
    }
}
