/*
 * Small helpers for controls. There are typed StateBag getters and setters that fall back to a
 * default when a key is missing, a typed FindControl, and recursive searches that collect every
 * descendant control of a given type, with or without a filter.
 */
namespace SelleZo.Sequence.Web.UI
{
    using System;
    using System.Collections.Generic;
    using System.Web.UI;

    internal static class UIExtensions
    {
        /// <summary>
        /// Returns default(T) only when the key is missing or holds null, so a missing bool reads
        /// as false. A stored value of another type makes the cast throw; for example, a boxed int
        /// read as long fails.
        /// </summary>
        internal static T Get<T>(this StateBag bag, string key)
        {
            var value = bag[key];
            if (value != null)
            {
                return (T)value;
            }

            return default(T);
        }

        /// <summary>
        /// The supplied default is used only when the stored value is null; a stored value of the
        /// wrong type still throws.
        /// </summary>
        internal static T Get<T>(this StateBag bag, string key, T defaultValue)
        {
            var value = bag[key];
            if (value != null)
            {
                return (T)value;
            }

            return defaultValue;
        }

        internal static void Set<T>(this StateBag bag, string key, T value)
        {
            bag[key] = value;
        }

        internal static object Get(this StateBag bag, string key)
        {
            return bag[key];
        }

        internal static object Get(this StateBag bag, string key, object defaultValue)
        {
            var value = bag[key];
            if (value != null)
            {
                return value;
            }

            return defaultValue;
        }

        internal static void Set(this StateBag bag, string key, object value)
        {
            bag[key] = value;
        }

        /// <summary>
        /// Returns null both when no control has that id and when the control found isn't a T.
        /// </summary>
        internal static T FindControl<T>(this Control parent, string id) where T : Control
        {
            return parent.FindControl(id) as T;
        }

        /// <summary>
        /// Depth-first and pre-order: each match is added before its descendants, and the parent
        /// itself is never included. A null parent gives an empty list, and the whole result is
        /// built before it is returned.
        /// </summary>
        internal static IEnumerable<T> FindAllControlsOfType<T>(this Control parent) where T : Control
        {
            var controlsFounds = new List<T>();
            if (parent != null)
            {
                foreach (Control control in parent.Controls)
                {
                    if (control is T)
                    {
                        controlsFounds.Add(control as T);
                    }

                    if (control.HasControls())
                    {
                        controlsFounds.AddRange(FindAllControlsOfType<T>(control));
                    }
                }
            }

            return controlsFounds;
        }

        /// <summary>
        /// The filter is applied only to controls of type T, and children are searched even when
        /// their parent fails the filter or isn't a T.
        /// </summary>
        internal static IEnumerable<T> FindAllControlsOfType<T>(this Control parent, Func<T, bool> filter) where T : Control
        {
            var controlsFounds = new List<T>();
            if (parent != null)
            {
                foreach (Control control in parent.Controls)
                {
                    if (control is T)
                    {
                        var currentControl = control as T;
                        if (filter(currentControl))
                        {
                            controlsFounds.Add(currentControl);
                        }
                    }

                    if (control.HasControls())
                    {
                        controlsFounds.AddRange(FindAllControlsOfType<T>(control, filter));
                    }
                }
            }

            return controlsFounds;
        }
    }
}
