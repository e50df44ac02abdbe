/*
 * Presents the current request's posted form values as a string-to-object dictionary for
 * expressions. Every read goes straight to Request.Form, and every write method throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Web;

using SelleZo.Sequence.Forms.HtmlView.ComponentModel;
using SelleZo.Sequence.Forms.HtmlView.Expressions;
using SelleZo.Sequence.Forms.HtmlView.Utility;

namespace SelleZo.Sequence.Forms.HtmlView
{
    /// <summary>
    /// The inputs the current request's HTML form posted, by name, as an expression input:
    /// input["Amount"] reads the posted "Amount". Read-only.
    /// </summary>
    [Designer(Cm.HtmlFormInputExpressionTreeDesigner, Cm.RuntimeExpressionTreeDesigner)]
    public class HtmlFormInputDictionary : IDictionary<string, object>
    {
        /// <summary>
        /// Holds the Request.Form of the request that was current at construction; later reads
        /// never look at HttpContext.Current again.
        /// </summary>
        private readonly NameValueCollection input;

        public HtmlFormInputDictionary()
        {
            HttpContext context = HttpContext.Current;
            // Outside a request there is no form to read, so construction throws instead of
            // leaving input null.
            if (context == null)
            {
                throw ThrowUtil.HttpContextExpected();
            }

            this.input = context.Request.Form;
        }

        /// <summary>
        /// The posted text of the input; null when it was not posted. In an expression over a
        /// form, a constant name is converted to the type of the form's field of that name.
        /// </summary>
        public object this[string key]
        {
            // NameValueCollection joins repeated names with commas, so "Tag" posted as "a" and
            // then "b" reads as "a,b".
            [FormInputExpressionNormalizer]
            get { return input[key]; }
            set { throw ThrowUtil.OperationOnReadOnlyItem(); }
        }

        public ICollection<string> Keys
        {
            // AllKeys can hold a null key for a value posted without a name. It is dropped here,
            // so Keys, Values, Count and enumeration never see it.
            get { return input.AllKeys.Where(k => k != null).ToList(); }
        }

        public ICollection<object> Values
        {
            get { return Keys.Select(k => (object)input[k]).ToList(); }
        }

        public int Count
        {
            // The key list is rebuilt on every call, so each call costs one pass over the form.
            get { return Keys.Count; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool ContainsKey(string key)
        {
            // A field posted empty reads as "" and counts as present. Only a name that was not
            // posted gives null and false.
            return input[key] != null;
        }

        public bool TryGetValue(string key, out object value)
        {
            value = input[key];
            return value != null;
        }

        public bool Contains(KeyValuePair<string, object> item)
        {
            // The comparison uses object.Equals, so the value must be the posted string itself:
            // "5" matches, the int 5 does not.
            return ContainsKey(item.Key) && Equals(input[item.Key], item.Value);
        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            // Copies a list built through the enumerator, so a too-small array or a negative
            // arrayIndex throws as List<T>.CopyTo does.
            this.ToList().CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            // Pairs are built lazily over the key list, and each value is read when its pair is
            // reached.
            return Keys.Select(k => new KeyValuePair<string, object>(k, input[k])).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(string key, object value)
        {
            throw ThrowUtil.OperationOnReadOnlyItem();
        }

        public void Add(KeyValuePair<string, object> item)
        {
            throw ThrowUtil.OperationOnReadOnlyItem();
        }

        public bool Remove(string key)
        {
            throw ThrowUtil.OperationOnReadOnlyItem();
        }

        public bool Remove(KeyValuePair<string, object> item)
        {
            throw ThrowUtil.OperationOnReadOnlyItem();
        }

        public void Clear()
        {
            throw ThrowUtil.OperationOnReadOnlyItem();
        }
    }
}
