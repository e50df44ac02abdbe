/*
 * Adds typed read and write helpers for a StateBag and recursive searches of a control tree. The
 * Get overloads return the stored value when it is non-null, and otherwise default(T) or the
 * supplied default. FindAllControlsOfType walks every descendant depth first, each parent before
 * its children, and returns a new list.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;

namespace SelleZo.Sequence.Web.UI
{
    internal static class UIExtensions
    {
        internal static T Get<T>(this StateBag bag, string key)
        {
            var v = bag[key];
            if (v != null)
            {
                // A direct cast, so a stored int read as long throws InvalidCastException rather
                // than converting.
                return (T)v;
            }
            return default(T);
        }

        /// <summary>
        /// Useful when default(T) is meaningful: Get(bag, "Count", 10) returns 10 for a key never
        /// set, where the plain overload would return 0.
        /// </summary>
        internal static T Get<T>(this StateBag bag, string key, T defaultValue)
        {
            var v = bag[key];
            if (v != null)
            {
                return (T)v;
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
            var v = bag[key];
            if (v != null)
            {
                return v;
            }
            return defaultValue;
        }

        internal static void Set(this StateBag bag, string key, object value)
        {
            bag[key] = value;
        }

        internal static T FindControl<T>(this Control parent, string id) where T : Control
        {
            // Returns null both when no control has the id and when the found control is not a T.
            return parent.FindControl(id) as T;
        }

        internal static IEnumerable<T> FindAllControlsOfType<T>(this Control parent) where T : Control
        {
            var rslt = new List<T>();

            // A null parent gives an empty list instead of throwing.
            if (parent != null)
            {
                foreach (Control item in parent.Controls)
                {
                    if (item is T)
                    {
                        rslt.Add((T)item);
                    }

                    // Recursion continues whether or not the item matched, so a Panel inside a
                    // Panel yields both, outer first.
                    if (item.HasControls())
                    {
                        rslt.AddRange(FindAllControlsOfType<T>(item));
                    }
                }
            }

            return rslt;
        }

        internal static IEnumerable<T> FindAllControlsOfType<T>(this Control parent, Func<T, bool> filter) where T : Control
        {
            var rslt = new List<T>();

            if (parent != null)
            {
                foreach (Control item in parent.Controls)
                {
                    if (item is T)
                    {
                        T typedItem = (T)item;
                        // The filter only decides inclusion; children of a rejected item are still
                        // searched.
                        if (filter(typedItem))
                        {
                            rslt.Add(typedItem);
                        }
                    }

                    if (item.HasControls())
                    {
                        rslt.AddRange(FindAllControlsOfType<T>(item, filter));
                    }
                }
            }

            return rslt;
        }
    }
}
