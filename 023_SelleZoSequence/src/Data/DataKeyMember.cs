/*
 * An immutable name/value pair used as one part of a DataKey. The constructor passes the name to a
 * null-or-empty Guard check and the value to a null Guard check before storing them. ToString
 * renders "[name, value]" in the current culture, for example "[Id, 5]".
 */
using System;
using System.Globalization;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data
{
    [Serializable]
    public sealed class DataKeyMember
    {
        private string keyName;
        private object keyValue;
        
        public DataKeyMember(string keyName, object keyValue)
        {
            Guard.ArgumentNotNullOrEmpty("keyName", keyName);
            Guard.ArgumentNotNull("keyValue", keyValue);
            
            this.keyName = keyName;
            this.keyValue = keyValue;
        }

        public string Key
        {
            get { return keyName; }
        }

        public object Value
        {
            get { return keyValue; }
        }

        public override string ToString()
        {
            return String.Format(CultureInfo.CurrentCulture, "[{0}, {1}]", keyName, keyValue);
        }
    }
}
