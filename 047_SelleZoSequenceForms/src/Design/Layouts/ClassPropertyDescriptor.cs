namespace SelleZo.Sequence.Forms.Design.Layouts
{
    using System;
    using System.ComponentModel;
    using System.Text.RegularExpressions;

    using SelleZo.Sequence.Forms.Design.Html;

    using RD = System.ComponentModel.RefreshPropertiesAttribute;
    using CD = System.ComponentModel.DisplayNameAttribute;

    /// <summary>
    /// Class property description.
    /// </summary>
    internal class ClassPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// Regular expression patterns for property.
        /// </summary>
        private Regex[] patterns;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClassPropertyDescriptor"/> class.
        /// </summary>
        /// <param name="name">Name of the property.</param>
        /// <param name="pattern">Regular expression pattern.</param>
        /// <param name="attrs">Additional attributes.</param>
        internal ClassPropertyDescriptor(string name, Regex pattern, Attribute[] attrs)
            : base(name, attrs)
        {
            // The single-pattern form is kept as a one-element array so GetMatch treats both
            // constructors alike.
            patterns = new Regex[] { pattern };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClassPropertyDescriptor"/> class.
        /// </summary>
        /// <param name="name">Name of the property.</param>
        /// <param name="patterns">Regular expression pattern.</param>
        /// <param name="attrs">Additional attributes.</param>
        internal ClassPropertyDescriptor(string name, Regex[] patterns, Attribute[] attrs)
            : base(name, attrs)
        {
            // The array is used as given; GetMatch walks it in order, so a later pattern's match
            // wins over an earlier one.
            this.patterns = patterns;
        }

        /// <summary>
        /// Gets the type of the component this property is bound to.
        /// </summary>
        public override Type ComponentType
        {
            get { return typeof(HtmlElement); }
        }

        /// <summary>
        /// Gets the type of the property.
        /// </summary>
        public override Type PropertyType
        {
            get { return typeof(string); }
        }

        /// <summary>
        /// Gets a value indicating whether this property is read-only.
        /// </summary>
        public override bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Returns whether resetting an object changes its value.
        /// </summary>
        /// <param name="component">The component to test for reset capability.</param>
        /// <returns><c>True</c> if resetting the component changes its value, otherwise <c>false</c>.</returns>
        public override bool CanResetValue(object component)
        {
            // Reset is not supported; ResetValue below does nothing to match.
            return false;
        }

        /// <summary>
        /// Resets the default value for this property on the component.
        /// </summary>
        /// <param name="component">The component with the property value that is to be reset to the default value.</param>
        public override void ResetValue(object component)
        {
        }

        /// <summary>
        /// Determines a value indicating whether the value of this property needs to be persisted.
        /// </summary>
        /// <param name="component">The component with the property to be examined for persistence.</param>
        /// <returns><c>True</c> if the property should be persisted, otherwise <c>false</c>.</returns>
        public override bool ShouldSerializeValue(object component)
        {
            // The value lives in the element's class attribute, so the descriptor never asks for
            // separate persistence.
            return false;
        }

        /// <summary>
        /// Gets the current value of the property on a component.
        /// </summary>
        /// <param name="component">The component with the property for which to retrieve the value.</param>
        /// <returns>The value of a property for a given component.</returns>
        public override object GetValue(object component)
        {
            var htmlElement = (HtmlElement)component;

            // Stays null when there is no form element, no class or no match; ConvertValue then
            // decides the default.
            Match match = null;

            if (htmlElement.FormElement != null)
            {
                var @class = htmlElement.FormElement.GetAttribute("class");

                if (!string.IsNullOrEmpty(@class))
                {
                    // An empty class cannot match, so the regex work is skipped.
                    this.GetMatch(@class, out match);
                }
            }

            return this.ConvertValue(component, match);
        }

        /// <summary>
        /// Sets the value of the component to a different value.
        /// </summary>
        /// <param name="component">The component with the property value that is to be set.</param>
        /// <param name="value">The new value.</param>
        public override void SetValue(object component, object value)
        {
            // Both casts assume the component is an HtmlElement; any other object throws
            // InvalidCastException.
            var htmlElement = (HtmlElement)component;
            var htmlElementDesigner = htmlElement.Designer;

            // Without a designer there is no way to write the class, so the set is silently
            // dropped.
            if (htmlElementDesigner != null)
            {
                var @class = htmlElement.FormElement.GetAttribute("class");
                var classValue = this.ConvertValueBack(component, value);

                // With no class yet, a null or empty converted value leaves the attribute
                // untouched rather than writing an empty class.
                if (string.IsNullOrEmpty(@class))
                {
                    if (!string.IsNullOrEmpty(classValue))
                    {
                        htmlElementDesigner.SetClass(classValue);
                    }
                }
                else
                {
                    Match match;

                    this.GetMatch(@class, out match);

                    if (match != null)
                    {
                        var classGroup = match.Groups["class"];
                        // Only the matched position is swapped. A null classValue removes the
                        // text, e.g. "a sqf-rtl" becomes
                        // "a ".
                        @class = @class.Remove(classGroup.Index, classGroup.Length).Insert(classGroup.Index, classValue ?? string.Empty);
                    }
                    else
                    {
                        // No match means the value is appended with a space; a null classValue
                        // still leaves a trailing space.
                        @class = @class + " " + classValue;
                    }

                    htmlElementDesigner.SetClass(@class);
                }
            }
        }

        /// <summary>
        /// Gets the property value.
        /// </summary>
        /// <param name="component">The object containing the property.</param>
        /// <param name="match">Regular expression match results.</param>
        /// <returns>The value of the property.</returns>
        protected virtual object ConvertValue(object component, Match match)
        {
            // Subclasses map the captured "class" group to a typed value; a null match yields null
            // here.
            if (match != null)
            {
                return match.Groups["class"].Value;
            }

            return null;
        }

        /// <summary>
        /// Gets the class value from the object.
        /// </summary>
        /// <param name="component">The object containing the property.</param>
        /// <param name="value">The property value.</param>
        /// <returns>The value of a property for a given component.</returns>
        protected virtual string ConvertValueBack(object component, object value)
        {
            // Non-string values become null, which SetValue treats as "remove" or "add nothing".
            return value as string;
        }

        // Check if class value match any of patterns,
        // and return the last successful match if any.
        private void GetMatch(string @class, out Match match)
        {
            // Null when no pattern yields a match whose "class" group succeeded.
            match = null;

            foreach (var pattern in this.patterns)
            {
                var matchCollection = pattern.Matches(@class);

                if (matchCollection.Count > 0)
                {
                    // Scans matches from the end so the last occurrence in the attribute is the
                    // one used.
                    for (int i = matchCollection.Count - 1; i >= 0; i--)
                    {
                        if (matchCollection[i].Groups["class"].Success)
                        {
                            match = matchCollection[i];
                            // The break leaves only the inner loop; later patterns can still
                            // overwrite this match.
                            break;
                        }
                    }
                }
            }
        }
    }
}
