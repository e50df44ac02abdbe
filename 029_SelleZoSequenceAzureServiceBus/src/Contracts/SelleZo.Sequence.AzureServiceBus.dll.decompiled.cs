/*
 * Wraps one string as an XML-serializable body. It writes the string as bare text content and
 * reads it back from an element's text. It also tracks whether Value was ever assigned through its
 * setter, which is separate from the value being null.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using SelleZo.Sequence.AzureServiceBus.Dynamic;
using SelleZo.Sequence.Dynamic;

namespace SelleZo.Sequence.AzureServiceBus.Contracts {

    [Serializable]
    [TypeBuilderBinding(typeof(StringBodyTypeBuilderBinding))]
    public class StringBody : System.Xml.Serialization.IXmlSerializable {
        private string _value;
        private bool _valueHasValue;

        public StringBody() {
        }

        /// <summary>
        /// Assigns the field directly, so ValueHasValue stays false even when a value is passed
        /// here.
        /// </summary>
        public StringBody(string value) {
            this._value = value;
        }

        public override string ToString() {
            // Null becomes empty, so WriteXml writes empty text for an unset value.
            return this._value ?? string.Empty;
        }
        
        protected virtual XmlSchema GetSchema() {
            return null;
        }
        
        protected virtual void ReadXml(XmlReader reader) {
            // Goes through the Value setter, so after reading, ValueHasValue is true even for
            // empty element content.
            this.Value = reader.ReadElementContentAsString();
        }
        
        protected virtual void WriteXml(XmlWriter writer) {
            writer.WriteValue(this.ToString());
        }
        /// <summary>
        /// The explicit interface members forward to the protected virtual methods, so subclasses
        /// can override serialization.
        /// </summary>
        XmlSchema System.Xml.Serialization.IXmlSerializable.GetSchema() {
            return this.GetSchema();
        }
        void System.Xml.Serialization.IXmlSerializable.ReadXml(XmlReader reader) {
            this.ReadXml(reader);
        }
        void System.Xml.Serialization.IXmlSerializable.WriteXml(XmlWriter writer) {
            this.WriteXml(writer);
        }
        
        [DataMember(EmitDefaultValue=false)]
        public string Value {
            get {
                return this._value;
            }
            set {
                this._value = value;
                this._valueHasValue = true;
            }
        }
        
        /// <summary>
        /// True only after a setter call, including one that sets null.
        /// </summary>
        internal bool ValueHasValue {
            get {
                return this._valueHasValue;
            }
        }
    }
}
