/*
 * Carries the settings for opening a page in a modal dialog: the target URL, the query string,
 * size, position and window features, plus the data passed to and from the dialog. The constructor
 * splits an incoming query into plain parameters and three reserved keys. The value key is read
 * directly. The object and extra-data keys name entries in the owner page's Session or Items,
 * which are loaded and decoded. Going out, GetObjectValue and GetExtraData turn Object and
 * ExtraData into strings, and ClientObjectControl and ExtraDataControl supply generated
 * identifiers paired with them. An object that is a string travels as-is; any other object is
 * binary-serialized and Base64-encoded.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace SelleZo.Sequence.Design.Web.UI
{
    [Serializable]
    public class ShowModalDialogOptions : WindowOptions
    {
        /// <summary>
        /// Reserved keys that the constructor consumes and then removes, so QueryString keeps only
        /// the remaining parameters.
        /// </summary>
        public const string ValueKey = "value";
        public const string ObjectKey = "object";
        public const string ExtraDataKey = "extraData";

        private string url;
        private string clientUrlModifier;
        private NameValueCollection queryString;
        private bool cancelPostBack;
        private string argument;
        private string clientCallback;
        private string clientValueControl;
        private string value;
        private object objectValue;
        private string clientObjectControl;
        private NameValueCollection extraData;
        private string extraDataControl;
        private Unit width;
        private Unit height;
        private Unit left;
        private Unit top;
        private bool center = true;
        private bool resizable;
        private bool scrollable = true;
        private bool showStatusBar = true;
        /// <summary>
        /// Excluded from serialization, so a deserialized copy has a null Owner.
        /// </summary>
        [NonSerialized]
        private Control owner;

        public ShowModalDialogOptions(Control owner)
            : this(owner, string.Empty)
        {
        }

        /// <summary>
        /// owner needs a Page whenever query carries a non-empty object or extraData key, because
        /// the loaders read its Session and Items. Example: "a=1&amp;value=x" leaves QueryString
        /// holding only a=1 and makes Value equal x.
        /// </summary>
        public ShowModalDialogOptions(Control owner, string query)
        {

            this.owner = owner;
            queryString = HttpUtility.ParseQueryString(query);

            // A missing value key leaves Value null; the key is removed either way.
            this.value = queryString[ValueKey];
            queryString.Remove(ValueKey);

            string objectKey = queryString[ObjectKey];
            if (!string.IsNullOrEmpty(objectKey))
                InitObjectValue(objectKey);
            queryString.Remove(ObjectKey);

            string extraDataKey = queryString[ExtraDataKey];
            if (!string.IsNullOrEmpty(extraDataKey))
                InitExtraData(extraDataKey);
            queryString.Remove(ExtraDataKey);
        }

        public override string Url
        {
            get { return url; }
            set { url = value; }
        }

        public string ClientUrlModifier
        {
            get { return clientUrlModifier; }
            set { clientUrlModifier = value; }
        }

        public override NameValueCollection QueryString
        {
            get { return queryString; }
        }

        public bool CancelPostBack
        {
            get { return cancelPostBack; }
            set { cancelPostBack = value; }
        }

        public string Arguments
        {
            get { return argument; }
            set { argument = value; }
        }

        public string ClientCallback
        {
            get { return clientCallback; }
            set { clientCallback = value; }
        }

        public string ClientValueControl
        {
            get { return clientValueControl; }
            set { clientValueControl = value; }
        }

        public string Value
        {
            get { return this.value; }
        }

        public object Object
        {
            get { return objectValue; }
            set { objectValue = value; }
        }

        /// <summary>
        /// The identifier is generated once, on the first read after Object is set. It is "hf" plus
        /// the Guid as 32 hex digits, with the nonSerialized suffix appended when the object is a
        /// string.
        /// </summary>
        public string ClientObjectControl
        {
            get
            {
                if (objectValue != null && clientObjectControl == null)
                {
                    clientObjectControl = "hf" + Guid.NewGuid().ToString("N");
                    if (objectValue.GetType() == typeof(string))
                        clientObjectControl += "nonSerialized";
                }
                return clientObjectControl;
            }
        }

        public NameValueCollection ExtraData
        {
            get
            {
                // Created through ParseQueryString so that its ToString yields the encoded
                // name=value&... form, which GetExtraData returns and InitExtraData parses back.
                if (extraData == null)
                    extraData = HttpUtility.ParseQueryString(string.Empty);
                return extraData;
            }
        }

        public string ExtraDataControl
        {
            get
            {
                // An identifier is generated only once ExtraData has entries; before that the
                // getter returns null unless a value was set explicitly.
                if (extraData != null && extraData.Count > 0 && extraDataControl == null)
                    extraDataControl = "hf" + Guid.NewGuid().ToString("N");
                return extraDataControl;
            }
            set { extraDataControl = value; }
        }

        public Unit Width
        {
            get { return width; }
            set { width = value; }
        }

        public Unit Height
        {
            get { return height; }
            set { height = value; }
        }

        public Unit Left
        {
            get { return left; }
            // Setting Left to any non-empty unit also turns Center off, and an empty unit turns it
            // on.
            set
            {
                left = value;
                Center = (left == Unit.Empty);
            }
        }

        public Unit Top
        {
            get { return top; }
            // Same rule as Left: a non-empty Top turns Center off, an empty one turns it on.
            set
            {
                top = value;
                Center = (top == Unit.Empty);
            }
        }

        public bool Center
        {
            get { return center; }
            set { center = value; }

        }

        public bool Resizable
        {
            get { return resizable; }
            set { resizable = value; }
        }

        public bool Scrollable
        {
            get { return scrollable; }
            set { scrollable = value; }
        }

        public bool ShowStatusBar
        {
            get { return showStatusBar; }
            set { showStatusBar = value; }
        }

        internal override Control Owner
        {
            get { return owner; }
        }

        /// <summary>
        /// Gives the string form of Object for the dialog: empty when there is no object, the raw
        /// string when the suffix marks a string, and otherwise the object binary-serialized and
        /// Base64-encoded. Reading ClientObjectControl here fixes its name if it was not yet
        /// generated. A non-serializable object makes Serialize throw.
        /// </summary>
        internal string GetObjectValue()
        {
            if (objectValue == null)
                return string.Empty;

            if (ClientObjectControl.EndsWith("nonSerialized"))
                return (string)objectValue;

            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(stream, objectValue);
                    stream.Flush();
                    stream.Position = 0;
                    return Convert.ToBase64String(stream.ToArray());
                }
            }
            catch
            {
                throw;
            }
        }

        internal string GetExtraData()
        {
            // An absent or empty collection yields an empty string rather than an encoded query.
            if (extraData == null || extraData.Count == 0)
                return string.Empty;
            return extraData.ToString();
        }

        private void InitObjectValue(string objectKey)
        {
            // Session is tried first. Page.Items is the fallback, for a later lookup in the same
            // request after the finally block below has moved the entry out of Session.
            string value = owner.Page.Session[objectKey] as string;
            if (string.IsNullOrEmpty(value))
                value = owner.Page.Items[objectKey] as string;
            if (!string.IsNullOrEmpty(value))
            {
                try
                {
                    // This is the same suffix ClientObjectControl appends for strings. The text is
                    // kept unchanged and is also exposed as Value.
                    if (objectKey.EndsWith("nonSerialized"))
                    {
                        objectValue = value;
                        this.value = value;
                    }
                    else
                    {
                        // Otherwise the text is Base64 of a binary-serialized object; malformed
                        // text throws out of the constructor.
                        using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(value)))
                        {
                            BinaryFormatter formatter = new BinaryFormatter();
                            objectValue = formatter.Deserialize(stream);
                        }
                    }
                }
                catch
                {
                    throw;
                }
                finally
                {
                    // Runs even when decoding throws. The raw text moves to Page.Items for the
                    // rest of this request and is dropped from Session, so Session serves it once.
                    owner.Page.Items[objectKey] = value;
                    owner.Page.Session.Remove(objectKey);
                }
            }
        }

        /// <summary>
        /// Uses the same Session-then-Items lookup and move as InitObjectValue, but parses the text
        /// as a query string into ExtraData.
        /// </summary>
        private void InitExtraData(string extraDataKey)
        {
            string value = owner.Page.Session[extraDataKey] as string;
            if (string.IsNullOrEmpty(value))
                value = owner.Page.Items[extraDataKey] as string;
            if (!string.IsNullOrEmpty(value))
            {
                try
                {
                    extraData = HttpUtility.ParseQueryString(value);
                }
                catch
                {
                    throw;
                }
                finally
                {
                    owner.Page.Items[extraDataKey] = value;
                    owner.Page.Session.Remove(extraDataKey);
                }
            }
        }
    }

}
