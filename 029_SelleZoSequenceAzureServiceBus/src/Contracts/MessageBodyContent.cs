/*
 * Abstract base for message bodies, with conversions between text and byte views of the body.
 * String contents are recognised through IStringContent and byte contents by type. AsByteArray and
 * AsString each return the native form unchanged when it matches. Otherwise they convert the other
 * form with the given encoding, or UTF-8 when none is given. Subclasses set bodyHasValue from
 * their Body setters, and Send checks it before calling Save.
 */
namespace SelleZo.Sequence.AzureServiceBus.Contracts
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Text;
    using SelleZo.Sequence.AzureServiceBus.Utility;

    [Serializable]
    [DataContract]
    public abstract class MessageBodyContent
    {
        /// <summary>
        /// Set by the subclasses' Body setters and read through BodyHasValue.
        /// </summary>
        protected bool bodyHasValue;
        internal MessageBodyContent Parent { get; set; }
        private static Encoding defaultEncoding = Encoding.UTF8;

        public abstract void Save(Stream stream);

        /// <summary>
        /// Returns a new plain StringContent that shares the same StringBody instance, so a
        /// JsonContent comes back as a StringContent. Any non-string content gives null.
        /// </summary>
        public StringContent AsStringContent()
        {
            var asStringContent = this as IStringContent;

            if (asStringContent != null)
            {
                return new StringContent
                {
                    Body = asStringContent.Body,
                };
            }

            return null;
        }

        public ByteArrayContent AsByteArrayContent()
        {
            return this as ByteArrayContent;
        }

        public byte[] AsByteArray()
        {
            // The cast selects the Encoding overload; a bare null would be ambiguous with the
            // string overload.
            return AsByteArray((Encoding)null);
        }

        public byte[] AsByteArray(string encoding)
        {
            if (string.IsNullOrEmpty(encoding))
            {
                return AsByteArray((Encoding)null);
            }

            // Encoding.GetEncoding throws for names it does not know; an empty or null name falls
            // back to UTF-8.
            return AsByteArray(Encoding.GetEncoding(encoding));
        }

        /// <summary>
        /// Byte content is returned as stored and the encoding is ignored. String content is
        /// encoded: for example "é" becomes C3 A9 with the UTF-8 default and E9 with "iso-8859-1".
        /// </summary>
        public byte[] AsByteArray(Encoding encoding)
        {
            var asByteArrayContent = AsByteArrayContent();

            if (asByteArrayContent != null)
            {
                return asByteArrayContent.Body;
            }

            var asStringContent = AsStringContent();

            if (asStringContent != null)
            {
                // A null body or a null Value gives null rather than an empty array.
                var text = asStringContent.Body?.Value;

                if (text != null)
                {
                    if (encoding == null)
                    {
                        encoding = MessageBodyContent.defaultEncoding;
                    }

                    return encoding.GetBytes(text);
                }
            }

            // Reached for contents that are neither bytes nor strings, or that hold no text.
            return null;
        }

        public string AsString()
        {
            return AsString((Encoding)null);
        }

        public string AsString(string encoding)
        {
            if (string.IsNullOrEmpty(encoding))
            {
                return AsString((Encoding)null);
            }

            return AsString(Encoding.GetEncoding(encoding));
        }

        /// <summary>
        /// String content is returned as stored and the encoding is ignored; only byte content is
        /// decoded.
        /// </summary>
        public string AsString(Encoding encoding)
        {
            var asStringContent = AsStringContent();

            if (asStringContent != null)
            {
                return asStringContent.Body?.Value;
            }

            var asByteArrayContent = AsByteArrayContent();

            if (asByteArrayContent != null)
            {
                var buffer = asByteArrayContent.Body;

                if (buffer != null)
                {
                    if (encoding == null)
                    {
                        encoding = MessageBodyContent.defaultEncoding;
                    }

                    // For example, the bytes 48 69 decode with the UTF-8 default to "Hi".
                    return encoding.GetString(buffer);
                }
            }

            return null;
        }

        internal bool BodyHasValue => this.bodyHasValue;
    }
}
