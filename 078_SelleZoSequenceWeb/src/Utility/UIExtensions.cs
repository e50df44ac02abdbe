/*
 * Extension helpers for typed access to a StateBag and for searching a control tree. The StateBag
 * methods read and write entries by key. The control helpers wrap FindControl with a cast and
 * collect matching descendants depth first.
 */
using System.Collections.Generic;
using System.Web.UI;

namespace SelleZo.Sequence.Web.Utility
{
    internal static class UIExtensions
    {
        #region StateBag

        #region With Generics

        internal static T Get<T>(this StateBag bag, string key)
        {
            object value = bag[key];
            if (value != null)
                return (T)value;
            return default(T);
        }

        internal static T Get<T>(this StateBag bag, string key, T defaultValue)
        {
            object value = bag[key];
            if (value != null)
                return (T)value;
            // Unlike the single-argument overload, a missing entry returns the caller's default
            // instead of default(T).
            return defaultValue;
        }

        internal static void Set<T>(this StateBag bag, string key, T value)
        {
            bag[key] = value;
        }

        #endregion

        #region Without Generics

        internal static object Get(this StateBag bag, string key)
        {
            return bag[key];
        }

        internal static object Get(this StateBag bag, string key, object defaultValue)
        {
            object value = bag[key];
            if (value != null)
                return value;
            return defaultValue;
        }

        internal static void Set(this StateBag bag, string key, object value)
        {
            bag[key] = value;
        }

        #endregion

        #endregion

        #region Control
        #region FindControl<T>

        /// <summary>
        /// Finds the control.
        /// </summary>
        /// <remarks>Looks in the <paramref name="parent"/>'s immediate
        /// child controls and does <em>not</em> recurse down the control hierarchy.</remarks>
        internal static T FindControl<T>(this Control parent, string id) where T : Control
        {
            // The as cast returns null both when no control matches the id and when the match is
            // not a T.
            return parent.FindControl(id) as T;
        }

        #endregion

        /// <summary>
        /// Finds all controls of type T.
        /// </summary>
        internal static IEnumerable<T> FindAllControlsOfType<T>(this Control parent) where T : Control
        {
            // Collects matches depth first, each control before its descendants; the parent itself
            // is never included.
            var list = new List<T>();

            foreach (Control child in parent.Controls)
            {
                if (child is T)
                {
                    list.Add((T)child);
                }
                if (child.HasControls())
                {
                    list.AddRange(FindAllControlsOfType<T>(child));
                }
            }

            return list;
        }

        internal static IEnumerable<T> FindAllControlsOfType<T>(this Control parent, System.Func<T, bool> filter) where T : Control
        {
            var list = new List<T>();

            foreach (Control child in parent.Controls)
            {
                if (child is T)
                {
                    T ctrl = (T)child;
                    if (filter(ctrl))
                    {
                        list.Add(ctrl);
                    }
                }

                // Recursion does not depend on the filter, so the children of controls that fail
                // it or are not a T are still searched.
                if (child.HasControls())
                {
                    list.AddRange(FindAllControlsOfType<T>(child, filter));
                }
            }

            return list;
        }
        #endregion
    }

}
