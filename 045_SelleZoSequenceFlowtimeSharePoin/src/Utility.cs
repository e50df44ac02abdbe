/*
 * Helpers for control-tree searching and numeric enum parsing.
 */
using System;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Web.UI;

namespace SelleZo.Sequence.Flowtime.SharePoint
{
    internal static class Utility
    {
        /// <summary>
        /// Converts the string to the enum's underlying type and then checks that the number is a
        /// defined member. For an int-based enum, "2" succeeds only if a member equals 2. A name
        /// such as "All" makes Convert.ChangeType throw, which gives false with returnValue left at
        /// default(T). A null string also gives false.
        /// </summary>
        internal static bool EnumTryParse<T>(string valueToParse, out T returnValue)
        {
            returnValue = default(T);

            var enumUnderlyingType = Enum.GetUnderlyingType(typeof(T));

            try
            {
                // Convert String to the Underlying Type
                object enumUnderlyingValue = Convert.ChangeType(valueToParse, enumUnderlyingType);

                if (Enum.IsDefined(typeof(T), enumUnderlyingValue)) // Check for Defined Enum
                {
                    returnValue = (T)enumUnderlyingValue;
                    return true;
                }

            }
            catch
            {
                //ignore _all_ exceptions. Just return False
            }

            return false;
        }

        /// <summary>
        /// Walks the whole control tree depth-first, recursing into every child that has controls.
        /// Each match is listed before its own descendants. The parent itself is never included.
        /// </summary>
        public static IEnumerable<T> GetAllControlsOfType<T>(this Control parent) where T : Control
        {
            var controls = new List<T>();
            foreach (Control ctrl in parent.Controls)
            {
                if (ctrl is T)
                {
                    controls.Add((T)ctrl);
                }
                if (ctrl.HasControls())
                {
                    controls.AddRange(ctrl.GetAllControlsOfType<T>());
                }
            }
            return controls;
        }
    }
}
