using SelleZo.Sequence.Web.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Flowtime.Controls
{
    /// <summary>
    /// StateBag accessors and the default serializer for widget client options.
    /// </summary>
    public static class UIExtenstions
    {
        /// <summary>
        /// Gets a typed value from the state bag.
        /// </summary>
        /// <typeparam name="T">The value type.</typeparam>
        /// <param name="bag">The state bag.</param>
        /// <param name="key">The value key.</param>
        /// <returns>A typed value.</returns>
        public static T Get<T>(this StateBag bag, String key)
        {
            object value = bag[key];

            // A stored value of another type throws an InvalidCastException. Absence and null are
            // treated alike.
            if (value != null)
                return (T)value;

            return default(T);
        }

        /// <summary>
        /// Gets a typed value from the state bag or a default value if not present.
        /// </summary>
        /// <typeparam name="T">The value type.</typeparam>
        /// <param name="bag">The state bag.</param>
        /// <param name="key">The value key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>A typed value.</returns>
        public static T Get<T>(this StateBag bag, String key, T defaultValue)
        {
            object value = bag[key];

            if (value != null)
                return (T)value;

            return defaultValue;
        }

        /// <summary>
        /// Gets a typed value from the state bag or a default value if not present.
        /// </summary>
        /// <typeparam name="T">The value type.</typeparam>
        /// <param name="bag">The state bag.</param>
        /// <param name="key">The value key.</param>
        /// <param name="defaultValueFunc">The default value getter function.</param>
        /// <returns>A typed value.</returns>
        public static T Get<T>(this StateBag bag, String key, Func<T> defaultValueFunc)
        {
            object value = bag[key];

            if (value != null)
                return (T)value;

            // The factory is invoked only on a miss, and its result is not stored.
            return defaultValueFunc.Invoke();
        }

        /// <summary>
        /// Sets a value into the state bag.
        /// </summary>
        /// <typeparam name="T">The value type.</typeparam>
        /// <param name="bag">The state bag.</param>
        /// <param name="key">The value key.</param>
        /// <param name="value">The value to set.</param>
        public static void Set<T>(this StateBag bag, String key, object value)
        {
            // T is not used. The value is stored exactly as passed.
            bag[key] = value;
        }

        /// <summary>
        /// Sets a value into the state bag; the form the controls call without a type argument.
        /// </summary>
        public static void Set(this StateBag bag, String key, object value)
        {
            bag[key] = value;
        }

        /// <summary>
        /// Returns true if the specified dictionaries are equal, false otherwise.
        /// </summary>
        /// <typeparam name="TKey">The type of the keys.</typeparam>
        /// <typeparam name="TValue">The type of the values.</typeparam>
        /// <param name="first">The fisrt dictionary.</param>
        /// <param name="second">The second dictionary.</param>
        /// <returns>True if the specified dictionaries are equal, false otherwise.</returns>
        public static bool DictionaryEqual<TKey, TValue>(this IDictionary<TKey, TValue> first, IDictionary<TKey, TValue> second)
        {
            // Two nulls or the same instance compare equal. A single null compares unequal. Once
            // counts match, checking every key of first against second is enough.
            if (first == second) return true;
            if ((first == null) || (second == null)) return false;
            if (first.Count != second.Count) return false;

            var valueComparer = EqualityComparer<TValue>.Default;

            foreach (var kvp in first)
            {
                TValue secondValue;
                if (!second.TryGetValue(kvp.Key, out secondValue)) return false;
                if (!valueComparer.Equals(kvp.Value, secondValue)) return false;
            }
            return true;
        }

        public static string JsonObjectSerializer(object obj)
        {
            // Null renders as an empty JS string, not as null.
            if (obj == null)
                return "\"\"";

            if (obj.GetType().IsEnum)
                return JsUtil.EnumToJsNumberString((Enum)obj);

            if (obj.GetType() == typeof(int))
                return JsUtil.Int32ToJsNumberString((int)obj);

            if (obj.GetType() == typeof(double))
                return JsUtil.DoubleToJsNumberString((double)obj);

            if (obj.GetType() == typeof(bool))
                return (bool)obj == false ? "false" : "true";
            
            // Guid and Unit are quoted via ToString without escaping, for example "10px" gives
            // "\"10px\"".
            if (obj.GetType() == typeof(Guid) || obj.GetType() == typeof(Unit))
                return "\"" + obj.ToString() + "\"";

            if (obj.GetType() == typeof(string))
                return JsUtil.EncloseJsValueString(obj.ToString());

            string renderString= string.Empty;
            // All other types fall back to DataContractJsonSerializer. The type must be
            // serializable by it, or WriteObject throws.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                serializer.WriteObject(ms, obj);
                renderString = Encoding.UTF8.GetString(ms.ToArray());
                ms.Close();
            }
            return renderString;
        }
    }
}
