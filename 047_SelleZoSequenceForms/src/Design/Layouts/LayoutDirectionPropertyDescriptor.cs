namespace SelleZo.Sequence.Forms.Design.Layouts
{
    using System;
    using System.ComponentModel;

    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Forms.Design.Html;

    using CA = System.ComponentModel.CategoryAttribute;
    using RD = System.ComponentModel.RefreshPropertiesAttribute;

    /// <summary>
    /// Layout direction property description.
    /// </summary>
    internal class LayoutDirectionPropertyDescriptor : ClassPropertyDescriptor
    {
        /// <summary>
        /// The single instance.
        /// </summary>
        private static LayoutDirectionPropertyDescriptor instance = new LayoutDirectionPropertyDescriptor();

        // Default ctor.
        private LayoutDirectionPropertyDescriptor()
            : base("Direction", CompiledLayoutRegex.DirRtlRegex,
            new Attribute[] { new DisplayNameAttribute("Direction"), BasicUIBrowsableAttribute.Yes, RD.Repaint, CA.Appearance })
        {
        }

        /// <summary>
        /// Gets the type of the property.
        /// </summary>
        public override Type PropertyType
        {
            // Shown as a LayoutDirection even though the base class stores a string.
            get { return typeof(LayoutDirection); }
        }

        /// <summary>
        /// Gets the single instance.
        /// </summary>
        internal static LayoutDirectionPropertyDescriptor Instance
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

            // Any class other than the exact right-to-left value, including none at all, reads as
            // left-to-right.
            if (layoutClassValue == "sqf-rtl")
            {
                return LayoutDirection.RightToLeft;
            }

            return LayoutDirection.LeftToRight;
        }

        /// <summary>
        /// Gets the class value from the object.
        /// </summary>
        /// <param name="component">The object containing the property.</param>
        /// <param name="value">The property value.</param>
        /// <returns>The class value corresponding to the given property value.</returns>
        protected override string ConvertValueBack(object component, object value)
        {
            // The cast throws when value is not a LayoutDirection.
            var layoutDirection = (LayoutDirection)value;

            if (layoutDirection == LayoutDirection.RightToLeft)
            {
                return "sqf-rtl";
            }

            // Left-to-right yields null, so SetValue removes the right-to-left class or adds
            // nothing.
            return null;
        }
    }
}
