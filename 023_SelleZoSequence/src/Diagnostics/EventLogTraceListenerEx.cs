/*
 * Wraps a standard EventLogTraceListener and forwards each trace and write call to it, adding
 * three behaviors. When the top entry of the event cache's logical operation stack is a
 * TraceRecord, the record is rendered through a private XmlWriter into a plain "name: value" text
 * header, which is placed in front of the data, message or format. When useHostingIdentity is set,
 * calls run inside the scope returned by SecurityManager.RevertToSelf. Exceptions are swallowed
 * unless ignoreExceptions says otherwise. Both settings come from the listener's configuration
 * attributes, which are read on first use and cached, or from the property setters.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Xml;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Diagnostics
{
    public sealed class EventLogTraceListenerEx : TraceListener
    {
        /// <summary>
        /// Does all the actual writing to the event log. Name, EventLog and Close pass straight
        /// through to it, so settings made on this wrapper land on the inner listener.
        /// </summary>
        private EventLogTraceListener internalListener;
        /// <summary>
        /// The two Initialized flags record whether the matching value has already been read from
        /// Attributes or set directly. Once a flag is true, the attribute is not read again.
        /// </summary>
        private bool useHostingIdentityInitialized;
        private bool ignoreExceptionsInitialized;
        private bool useHostingIdentity;
        private bool ignoreExceptions;

        public EventLogTraceListenerEx() : base()
        {
            internalListener = new EventLogTraceListener();
        }

        public EventLogTraceListenerEx(EventLog eventLog) : base()
        {
            internalListener = new EventLogTraceListener(eventLog);
        }

        public EventLogTraceListenerEx(string source) : base()
        {
            internalListener = new EventLogTraceListener(source);
        }

        public override string Name
        {
            get { return internalListener.Name; }
            set { internalListener.Name = value; }
        }

        public EventLog EventLog
        {
            get { return internalListener.EventLog; }
            set { internalListener.EventLog = value; }
        }

        public bool UseHostingIdentity
        {
            get
            {
                // A missing attribute gives null, TryParse fails and leaves false, so by default
                // no identity scope is used. Example: useHostingIdentity="True" parses to true,
                // while "yes" parses to false.
                if(!useHostingIdentityInitialized)
                {
                    Boolean.TryParse(Attributes["useHostingIdentity"], out useHostingIdentity);
                    useHostingIdentityInitialized = true;
                }

                return useHostingIdentity;
            }

            set
            {
                // Setting the property marks it initialized, so a later read never replaces the
                // value with the configuration attribute.
                useHostingIdentity = value;             
                useHostingIdentityInitialized = true;
            }
        }

        public bool IgnoreExceptions
        {
            get
            {
                if (!ignoreExceptionsInitialized)
                {
                    // Unlike useHostingIdentity, a missing attribute means true, so exceptions are
                    // swallowed by default. An attribute that is present but not parsable, such as
                    // "yes", yields false, and exceptions are then rethrown.
                    if(Attributes.ContainsKey("ignoreExceptions"))
                    {
                        Boolean.TryParse(Attributes["ignoreExceptions"], out ignoreExceptions);
                    }
                    else
                    {
                        ignoreExceptions = true;
                    }

                    ignoreExceptionsInitialized = true;
                }

                return ignoreExceptions;
            }

            set
            {
                ignoreExceptions = value;
                ignoreExceptionsInitialized = true;
            }
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType severity, int id, params object[] data)
        {
            // The Filter is consulted first, and only when one is set. A rejected event returns
            // without building the header or touching the inner listener.
            if((Filter == null) || Filter.ShouldTrace(eventCache, source, severity, id, null, null, null, data))
            {
                try
                {
                    string headerString;
                    // With a header, the payload grows by one element at the front. Example: data
                    // [a, b] becomes [header, a, b], and null or empty data becomes [header]
                    // alone.
                    if (TryGetHeaderString(eventCache, out headerString))
                    {
                        if ((data != null) && (data.Length > 0))
                        {
                            object[] actualData = new object[data.Length + 1];
                            actualData[0] = headerString;
                            Array.Copy(data, 0, actualData, 1, data.Length);
                            data = actualData;
                        }
                        else
                        {
                            data = new object[] { headerString };
                        }
                    }

                    // The inner call sits inside the using block, so the scope from RevertToSelf
                    // is disposed whether the call returns or throws, before the catch below sees
                    // any exception.
                    if (this.UseHostingIdentity)
                    {
                        using (SecurityManager.RevertToSelf())
                        {
                            internalListener.TraceData(eventCache, source, severity, id, data);
                        }
                    }
                    else
                    {
                        internalListener.TraceData(eventCache, source, severity, id, data);
                    }
                }
                catch
                {
                    // The bare catch takes every exception, including those raised while building
                    // the header. With IgnoreExceptions true, the default, the event is simply
                    // lost; otherwise the original exception is rethrown with its stack intact.
                    if (!this.IgnoreExceptions)
                        throw;
                }
            }
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType severity, int id, object data)
        {
            // A single object is wrapped in a one-element array, so the array overload applies the
            // filter, header, identity and exception rules once.
            this.TraceData(eventCache, source, severity, id, new object[] { data });
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType severity, int id, string message)
        {
            if((Filter == null) || Filter.ShouldTrace(eventCache, source, severity, id, message, null, null, null))
            {
                try
                {
                    string headerString;
                    // The header is joined to the message with no separator: header H and message
                    // "Saved" give H followed directly by "Saved". A null message is replaced by
                    // the header alone.
                    if (TryGetHeaderString(eventCache, out headerString))
                    {
                        if (message == null)
                        {
                            message = headerString;
                        }
                        else
                        {
                            message = headerString + message;
                        }
                    }

                    if (this.UseHostingIdentity)
                    {
                        using (SecurityManager.RevertToSelf())
                        {
                            internalListener.TraceEvent(eventCache, source, severity, id, message);
                        }
                    }
                    else
                    {
                        internalListener.TraceEvent(eventCache, source, severity, id, message);
                    }
                }
                catch
                {
                    if (!this.IgnoreExceptions)
                        throw;
                }
            }
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType severity, int id, string format, params object[] args)
        {
            // Unlike the single-message overload, the filter here receives both the format and the
            // args.
            if((Filter == null) || Filter.ShouldTrace(eventCache, source, severity, id, format, args, null, null))
            {
                try
                {
                    string headerString;
                    if (TryGetHeaderString(eventCache, out headerString))
                    {
                        if (format == null)
                        {
                            format = headerString;
                        }
                        else
                        {
                            // The header is prepended to the format string itself. When args are
                            // present, braces in the header text are doubled so the inner listener
                            // does not parse them as format placeholders.
                            format = (args == null ? headerString : headerString.Replace("{", "{{").Replace("}", "}}")) + format;
                        }
                    }

                    if (this.UseHostingIdentity)
                    {
                        using (SecurityManager.RevertToSelf())
                        {
                            internalListener.TraceEvent(eventCache, source, severity, id, format, args);
                        }
                    }
                    else
                    {
                        internalListener.TraceEvent(eventCache, source, severity, id, format, args);
                    }
                }
                catch
                {
                    if (!this.IgnoreExceptions)
                        throw;
                }
            }
        }

        /// <summary>
        /// Write has no filter check and adds no header; it applies only the identity and exception
        /// rules.
        /// </summary>
        public override void Write(string message)
        {
            try
            {
                if (this.UseHostingIdentity)
                {
                    using (SecurityManager.RevertToSelf())
                    {
                        internalListener.Write(message);
                    }
                }
                else
                {
                    internalListener.Write(message);
                }
            }
            catch
            {
                if (!this.IgnoreExceptions)
                    throw;
            }
        }

        public override void WriteLine(string message)
        {
            // Routed through Write, so WriteLine gets the same identity and exception handling and
            // reaches the inner listener through its Write method.
            this.Write(message);
        }

        /// <summary>
        /// Only the inner listener is closed; Dispose(true) reaches the same call.
        /// </summary>
        public override void Close()
        {
            internalListener.Close();
        }

        protected override string[] GetSupportedAttributes()
        {
            // Listing these two names lets the diagnostics configuration accept them on the
            // listener element and place them in Attributes, where the two properties read them.
            return new string[] { "useHostingIdentity", "ignoreExceptions" };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Close();
            }
        }

        private bool TryGetHeaderString(TraceEventCache eventCache, out string headerString)
        {
            // Only the top entry of the logical operation stack is examined. An empty stack or a
            // top entry that is not a TraceRecord produces no header, and the method returns false
            // with a null string.
            if (eventCache.LogicalOperationStack.Count > 0)
            {
                object traceRecord = eventCache.LogicalOperationStack.Peek();
                if (traceRecord is TraceRecord)
                {
                    // The record renders itself through the text-only writer below, which appends
                    // into this builder. Whatever text results, even an empty one, counts as a
                    // header.
                    StringBuilder messageBuilder = new StringBuilder();
                    ((TraceRecord)traceRecord).WriteTo(new EventLogTraceListenerExXmlWriter(messageBuilder));
                    headerString = messageBuilder.ToString();

                    return true;
                }
            }

            headerString = null;
            
            return false;
        }

        /// <summary>
        /// An XmlWriter that turns element and attribute calls into flat text instead of markup.
        /// Names become "name: ", while string, whitespace and raw string content are appended as
        /// they are, and each element end adds a line break; all other content is dropped. Example:
        /// WriteStartElement("Order"), WriteAttributeString("Id", "3"), WriteString("x") and
        /// WriteEndElement produce "Order: Id: 3x" followed by a newline.
        /// </summary>
        private class EventLogTraceListenerExXmlWriter : XmlWriter
        {
            /// <summary>
            /// This is the caller's own builder, so appended text is visible there without calling
            /// ToString.
            /// </summary>
            private StringBuilder sb;
            internal EventLogTraceListenerExXmlWriter()
                : this(new StringBuilder())
            {
            }
            internal EventLogTraceListenerExXmlWriter(StringBuilder sb)
            {
                this.sb = sb;
            }
            public override void Close()
            {
            }
            public override void Flush()
            {
            }
            public override string LookupPrefix(string ns)
            {
                return null;
            }
            public override void WriteBase64(byte[] buffer, int index, int count)
            {
            }
            public override void WriteCData(string text)
            {
            }
            public override void WriteCharEntity(char ch)
            {
            }
            public override void WriteChars(char[] buffer, int index, int count)
            {
            }
            public override void WriteComment(string text)
            {
            }
            public override void WriteDocType(string name, string pubid, string sysid, string subset)
            {
            }
            public override void WriteEndAttribute()
            {
            }
            public override void WriteEndDocument()
            {
            }
            /// <summary>
            /// Both WriteEndElement and WriteFullEndElement end a line, so each closed element
            /// finishes one header line.
            /// </summary>
            public override void WriteEndElement()
            {
                sb.AppendLine();
            }
            public override void WriteEntityRef(string name)
            {
            }
            public override void WriteFullEndElement()
            {
                sb.AppendLine();
            }
            public override void WriteProcessingInstruction(string name, string text)
            {
            }
            public override void WriteRaw(string data)
            {
                sb.Append(data);
            }
            public override void WriteRaw(char[] buffer, int index, int count)
            {
            }
            /// <summary>
            /// Prefix and namespace are ignored; only the local name is kept.
            /// </summary>
            public override void WriteStartAttribute(string prefix, string localName, string ns)
            {
                sb.Append(localName);
                sb.Append(": ");
            }
            public override void WriteStartDocument(bool standalone)
            {
            }
            public override void WriteStartDocument()
            {
            }
            public override void WriteStartElement(string prefix, string localName, string ns)
            {
                sb.Append(localName);
                sb.Append(": ");
            }
            public override WriteState WriteState
            {
                // Code that checks WriteState on this writer gets the exception from
                // ThrowUtil.NotSupportedException instead of a state.
                get { throw ThrowUtil.NotSupportedException(); }
            }
            public override void WriteString(string text)
            {
                sb.Append(text);
            }
            public override void WriteSurrogateCharEntity(char lowChar, char highChar)
            {
                sb.Append(lowChar);
            }
            public override void WriteWhitespace(string ws)
            {
                sb.Append(ws);
            }
            public override string ToString()
            {
                return this.sb.ToString();
            }
        }
    }
}
