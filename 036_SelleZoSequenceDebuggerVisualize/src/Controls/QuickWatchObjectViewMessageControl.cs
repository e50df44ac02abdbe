/*
 * Shows the single outcome message of a QuickWatch validate or evaluate action, with a collapsible
 * list of trace lines gathered while it ran. QuickWatchObjectViewMessage carries the text and its
 * kind. QuickWatchObjectViewMessageControl renders that as an icon plus encoded text, and as an
 * IVisualizerTrace it forwards trace calls to a nested trace control that keeps records until
 * cleared. Callers enable the control, clear old traces and then set Message. Traces are stored
 * only while Enabled, and nothing renders unless Enabled is true and a message is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.DebuggerVisualizers.Web.UI.Controls
{
    /// <summary>
    /// Plain text-and-kind pair; the parameterless constructor leaves Text null and Type at its
    /// default value.
    /// </summary>
    [Serializable]
    public class QuickWatchObjectViewMessage
    {
        public QuickWatchObjectViewMessage()
        {

        }

        public QuickWatchObjectViewMessage(string text, QuickWatchObjectViewMessageType type)
        {
            Text = text;
            Type = type;
        }

        public string Text { get; set; }
        public QuickWatchObjectViewMessageType Type { get; set; }
    }

    public class QuickWatchObjectViewMessageControl : WebControl, IVisualizerTrace
    {
        private QuickWatchObjectViewMessage message;
        private QuickWatchObjectViewTraceControl traceControl;

        public QuickWatchObjectViewMessageControl()
            : base(HtmlTextWriterTag.Div)
        {

        }

        /* Override hide visibility features from designer and runtime */
        [System.ComponentModel.Browsable(false)]
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }

        [
        System.ComponentModel.DefaultValue(false),
        System.ComponentModel.Browsable(false),
        ]
        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            // Setting Enabled also sets Visible to the same value, so enabling the control before
            // use is enough to make it show.
            set
            {
                base.Enabled = value;
                Visible = value;
            }
        }

        internal QuickWatchObjectViewMessage Message
        {
            get { return message; }
            set { message = value; }
        }
        /// <summary>
        /// Goes through EnsureChildControls so the nested trace control exists even when trace
        /// calls arrive before the framework creates children.
        /// </summary>
        private QuickWatchObjectViewTraceControl TraceControl
        {
            get
            {
                EnsureChildControls();
                return this.traceControl;
            }
        }

        /// <summary>
        /// Trace calls made while the control is disabled are dropped, not buffered.
        /// </summary>
        public void TraceMessage(string message)
        {
            if (this.Enabled)
                TraceControl.TraceMessage(message);
        }
        public void TraceError(Exception exception)
        {
            if (this.Enabled)
                TraceControl.TraceError(exception);
        }
        /// <summary>
        /// Drops stored trace records but leaves Message untouched; callers set a new Message
        /// afterwards.
        /// </summary>
        internal void Clear()
        {
            TraceControl.Clear();
        }

        protected override void CreateChildControls()
        {
            this.traceControl = new QuickWatchObjectViewTraceControl();

            this.Controls.Add(traceControl);
        }
        /// <summary>
        /// With no message, the whole control produces no output, trace list included, even if
        /// trace records were collected.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if (Enabled && this.message != null)
                base.Render(writer);
        }
        /// <summary>
        /// Information gets the plain message class and the info icon; every other message type
        /// falls to the error class and error icon. The text is HTML-encoded and the icon path is
        /// relative under Resources/Images. base.RenderContents then renders the child trace
        /// control after the message div.
        /// </summary>
        protected override void RenderContents(System.Web.UI.HtmlTextWriter writer)
        {
            writer.WriteBeginTag("div");
            string cssClass = null;
            string iconUrl = null;

            if (this.message.Type == QuickWatchObjectViewMessageType.Information)
            {
                cssClass = "ovPrimaryMessage";
                iconUrl = "MessageInformationIcon.png";
            }
            else
            {
                cssClass = "ovPrimaryMessage ovPrimaryErrorMessage";
                iconUrl = "MessageErrorIcon.png";
            }

            writer.WriteAttribute("class", cssClass);
            writer.Write(">");

            writer.WriteBeginTag("img");
            writer.WriteAttribute("src", "Resources/Images/" + iconUrl);
            writer.WriteAttribute("alt", "");
            writer.Write(">");

            writer.WriteFullBeginTag("span");
            writer.WriteEncodedText(this.message.Text);
            writer.WriteEndTag("span");

            writer.WriteEndTag("div");

            base.RenderContents(writer);
        }

        /// <summary>
        /// Debugging control for displaying messages.
        /// </summary>
        [
        ParseChildren(false)
        ]
        class QuickWatchObjectViewTraceControl : WebControl
        {
            /// <summary>
            /// Null until the first record is added or the list is read; Clear resets it to null.
            /// </summary>
            private List<TraceRecord> traceRecords;

            public QuickWatchObjectViewTraceControl()
                : base(HtmlTextWriterTag.Div)
            {

            }
            /// <summary>
            /// Creates an empty list on demand, so a read after Clear sees zero records rather than
            /// null.
            /// </summary>
            private List<TraceRecord> TraceRecords
            {
                get
                {
                    if (this.traceRecords == null)
                        this.traceRecords = new List<TraceRecord>();
                    return this.traceRecords;
                }
            }

            internal void TraceMessage(string message)
            {
                TraceRecords.Add(new TraceRecord(message, TraceLevel.Info));
            }
            /// <summary>
            /// Only the exception's Message is kept; its type and stack trace are not recorded.
            /// </summary>
            internal void TraceError(Exception exception)
            {
                TraceRecords.Add(new TraceRecord(exception.Message, TraceLevel.Error));
            }
            /// <summary>
            /// Clear all accumulated messages.
            /// </summary>
            internal void Clear()
            {
                this.traceRecords = null;
            }

            /// <summary>
            /// Writes nothing when there are no records. Otherwise it writes a link whose onclick
            /// script calls toggle on the '.ovMessageTraceContainer' selection and returns false.
            /// The records follow inside that container, which starts with display:none so the
            /// details stay hidden until the link is used.
            /// </summary>
            protected override void Render(HtmlTextWriter writer)
            {
                if (TraceRecords.Count > 0)
                {
                    writer.WriteBeginTag("div");
                    writer.WriteAttribute("class", "ovMessageDetailedOutputLine");
                    writer.Write(">");

                    writer.WriteBeginTag("a");
                    writer.WriteAttribute("href", "javascript://");
                    writer.WriteAttribute("onclick", "$sq('.ovMessageTraceContainer').toggle();return false;");
                    writer.Write(">");
                    writer.Write(WebRs.QuickWatchTraceShowDetailedOutput);
                    writer.WriteEndTag("a");

                    writer.WriteEndTag("div");

                    writer.WriteBeginTag("div");
                    writer.WriteAttribute("style", "display:none;");
                    writer.WriteAttribute("class", "ovMessageTraceContainer");
                    writer.Write(">");
                    base.Render(writer);
                    writer.WriteEndTag("div");
                }
            }

            /// <summary>
            /// Writes one encoded div per record in insertion order; Error records get the extra
            /// error class, and every other level gets the plain record class.
            /// </summary>
            protected override void RenderContents(HtmlTextWriter writer)
            {
                foreach (var message in TraceRecords)
                {
                    writer.WriteBeginTag("div");

                    string cssClass;

                    if (message.Level == TraceLevel.Error)
                    {
                        cssClass = "ovMessageRecord ovMessageErrorRecord";
                    }
                    else
                    {
                        cssClass = "ovMessageRecord";
                    }

                    writer.WriteAttribute("class", cssClass);
                    writer.Write(">");

                    writer.WriteEncodedText(message.Message);

                    writer.Write("</div>");
                }
            }

            class TraceRecord
            {
                internal TraceRecord()
                {

                }
                internal TraceRecord(string message, TraceLevel level)
                {
                    Message = message;
                    Level = level;
                }

                internal string Message { get; set; }
                internal TraceLevel Level { get; set; }
            }
        }
    }
}
