namespace SelleZo.Sequence.Forms.Design.Layouts
{
    using System;
    using System.ComponentModel;

    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Forms.Design.Html;

    using CA = System.ComponentModel.CategoryAttribute;
    using RD = System.ComponentModel.RefreshPropertiesAttribute;

    /// <summary>
    /// Layout display mode property description.
    /// </summary>
    internal class LayoutDisplayModePropertyDescriptor : ClassPropertyDescriptor
    {
        /// <summary>
        /// The single instance.
        /// </summary>
        private static LayoutDisplayModePropertyDescriptor instance = new LayoutDisplayModePropertyDescriptor();

        // Default ctor.
        private LayoutDisplayModePropertyDescriptor()
            : base("LayoutMode", CompiledLayoutRegex.LayoutRegex,
            new Attribute[] { new DisplayNameAttribute("Layout Mode"), BasicUIBrowsableAttribute.Yes, RD.Repaint, CA.Appearance })
        {
        }

        /// <summary>
        /// Gets the type of the property.
        /// </summary>
        public override Type PropertyType
        {
            // Shown as a LayoutMode even though the base class stores a string.
            get { return typeof(LayoutMode); }
        }

        /// <summary>
        /// Gets the single instance.
        /// </summary>
        internal static LayoutDisplayModePropertyDescriptor Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Gets the class value from the object.
        /// </summary>
        /// <param name="component">The object containing the property.</param>
        /// <param name="match">Regular expression match results.</param>
        /// <returns>The value of the property.</returns>
        protected override object ConvertValue(object component, System.Text.RegularExpressions.Match match)
        {
            var layoutClassValue = (string)base.ConvertValue(component, match);

            // Fluid and fixed are read from the exact class text; anything else, including no
            // match, reads as Default.
            if (layoutClassValue == "sqf-layout-fluid")
            {
                return LayoutMode.Fluid;
            }

            if (layoutClassValue == "sqf-layout-fixed")
            {
                return LayoutMode.Fixed;
            }

            return LayoutMode.Default;
        }

        /// <summary>
        /// Gets the class value from the object.
        /// </summary>
        /// <param name="component">The object containing the property.</param>
        /// <param name="value">The property value.</param>
        /// <returns>The class value corresponding to the given property value.</returns>
        protected override string ConvertValueBack(object component, object value)
        {
            // The cast throws when value is not a LayoutMode.
            var layoutMode = (LayoutMode)value;

            if (layoutMode == LayoutMode.Fluid)
            {
                return "sqf-layout-fluid";
            }

            if (layoutMode == LayoutMode.Fixed)
            {
                return "sqf-layout-fixed";
            }

            // Default writes the plain layout class instead of removing it, unlike the direction
            // property.
            return "sqf-layout";
        }
    }
}
