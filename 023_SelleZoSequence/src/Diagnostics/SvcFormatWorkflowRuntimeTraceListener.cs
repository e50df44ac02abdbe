/*
 * Renders each trace call as one E2ETraceEvent XML fragment in a string buffer and appends it to a
 * .svclog file chosen per record. Every entry point that produces a record builds the fragment by
 * calling WriteHeader, WriteData and WriteFooter in that order on a writer from CreateWriter. Only
 * after that writer is disposed does it hand the text to Write; every entry point except
 * TraceTransfer first checks the Filter. Write optionally runs the append inside a RevertToSelf
 * scope. WriteMessage then picks the file from the record's Id or the listener Name, and rolls it
 * to a numbered archive when the append would pass MaxFileSize kilobytes. Process, machine and
 * app-domain values are cached once in static fields and shared by all instances.
 */
namespace SelleZo.Sequence.Diagnostics
{
    using SelleZo.Sequence.Security;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Xml;

    public class SvcFormatWorkflowRuntimeTraceListener : TraceListener
    {
        /// <summary>
        /// Each *Initialized flag records that the matching value has been resolved, either from
        /// Attributes on first read or by the setter, so a configuration attribute is parsed at
        /// most once and never overrides an explicit set.
        /// </summary>
        private bool traceDirectoryInitialized;
        private bool maxFileSizeInitialized;
        private bool useHostingIdentityInitialized;
        private string traceDirectory;
        private int  maxFileSize;
        private bool useHostingIdentity;
        /// <summary>
        /// Compared against MaxFileSize * 1024 in WriteMessage, so the default limit is 4096 * 1024
        /// = 4194304 bytes.
        /// </summary>
        private const int defaultMaxFileSize = 4 * 1024; // Kb 4 MB
        private const string defaultFileName = "Log";
        /// <summary>
        /// Filled once by the static constructor and written into every header's Execution and
        /// Computer elements and each record's AppDomain element.
        /// </summary>
        private static int processId;
        private static string processName;
        private static string machineName;
        private static string appDomainFriendlyName;
        private static Encoding encoding;

        static SvcFormatWorkflowRuntimeTraceListener() => SvcFormatWorkflowRuntimeTraceListener.Initialize();

        public SvcFormatWorkflowRuntimeTraceListener()
        {
        }

        public string TraceDirectory
        {
            get
            {
                if (!this.traceDirectoryInitialized)
                {
                    // A missing attribute leaves null here, which the getter reports as an empty
                    // string, so Path.Combine resolves the log files relative to the current
                    // directory.
                    this.traceDirectory = this.Attributes["traceDirectory"];
                    this.traceDirectoryInitialized = true;
                }
                if (this.traceDirectory == null)
                {
                    return string.Empty;
                }
                return this.traceDirectory;
            }
            set
            {
                this.traceDirectory = value;
                this.traceDirectoryInitialized = true;
            }
        }

        public int MaxFileSize
        {
            get
            {
                if (!this.maxFileSizeInitialized)
                {
                    // A missing or unparsable value leaves 0, which the check below replaces with
                    // the 4096 KB default; e.g. maxFileSize="abc" behaves like the default, while
                    // "1024" caps files at 1048576 bytes.
                    int.TryParse(this.Attributes["maxFileSize"], out this.maxFileSize);
                    this.maxFileSizeInitialized = true;
                }
                if (this.maxFileSize == 0)
                {
                    return defaultMaxFileSize;
                }
                return this.maxFileSize;
            }
            set
            {
                this.maxFileSize = value;
                this.maxFileSizeInitialized = true;
            }
        }

        public bool UseHostingIdentity
        {
            get
            {
                if (!this.useHostingIdentityInitialized)
                {
                    // A missing or unparsable value parses as false, so files are written under
                    // the current identity unless the attribute reads "true" in any letter case.
                    bool.TryParse(this.Attributes["useHostingIdentity"], out this.useHostingIdentity);
                    this.useHostingIdentityInitialized = true;
                }
                return this.useHostingIdentity;
            }
            set
            {
                this.useHostingIdentity = value;
                this.useHostingIdentityInitialized = true;
            }
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            // A null Filter lets everything through; otherwise the single object is offered in the
            // filter's data1 slot. traceRecord comes back from WriteData and selects the target
            // file.
            if (Filter == null || Filter.ShouldTrace(eventCache, source, eventType, id, null, null, data, null))
            {
                TraceRecord traceRecord;
                StringBuilder sb;
                using (XmlWriter writer = CreateWriter(out sb))
                {
                    WriteHeader(writer, source, eventType, id, eventCache);
                    this.WriteData(writer, eventCache, source, eventType, id, null, out traceRecord, data);
                    WriteFooter(writer, eventCache);
                    writer.Flush();
                }
                // sb is read only after the using block, because disposing the writer closes the
                // E2ETraceEvent element that WriteFooter leaves open; before that the text is
                // incomplete.
                Write(sb.ToString(), traceRecord);
            }
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, params object[] data)
        {
            // Here the whole array goes to the filter's dataArray slot, and each element is sorted
            // by WriteTraceRecord.
            if (Filter == null || Filter.ShouldTrace(eventCache, source, eventType, id, null, null, null, data))
            {
                TraceRecord traceRecord;
                StringBuilder sb;
                using (XmlWriter writer = CreateWriter(out sb))
                {
                    WriteHeader(writer, source, eventType, id, eventCache);
                    this.WriteData(writer, eventCache, source, eventType, id, null, out traceRecord, data);
                    WriteFooter(writer, eventCache);
                }
                Write(sb.ToString(), traceRecord);
            }
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            if (Filter == null || Filter.ShouldTrace(eventCache, source, eventType, id, message, null, null, null))
            {
                TraceRecord traceRecord;
                StringBuilder sb;
                using (XmlWriter writer = SvcFormatWorkflowRuntimeTraceListener.CreateWriter(out sb))
                {
                    WriteHeader(writer, source, eventType, id, eventCache);
                    // No data is passed, so any TraceRecord can only come from the event cache's
                    // logical operation stack.
                    this.WriteData(writer, eventCache, source, eventType, id, message, out traceRecord, null);
                    WriteFooter(writer, eventCache);
                }
                Write(sb.ToString(), traceRecord);
            }
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            if (Filter == null || Filter.ShouldTrace(eventCache, source, eventType, id, format, args, null, null))
            {
                TraceRecord traceRecord;
                StringBuilder sb;
                using (XmlWriter writer = CreateWriter(out sb))
                {
                    WriteHeader(writer, source, eventType, id, eventCache);
                    // Null args keeps format verbatim, so braces in it are not interpreted;
                    // otherwise it is formatted with the invariant culture, e.g. ("Step {0}", 3)
                    // gives "Step 3".
                    string message = (args != null) ? string.Format(CultureInfo.InvariantCulture, format, args) : format;
                    this.WriteData(writer, eventCache, source, eventType, id, message, out traceRecord, null);
                    WriteFooter(writer, eventCache);
                }
                Write(sb.ToString(), traceRecord);
            }
        }

        public override void TraceTransfer(TraceEventCache eventCache, string source, int id, string message, Guid relatedActivityId)
        {
            TraceRecord traceRecord;
            StringBuilder sb;
            using (XmlWriter writer = CreateWriter(out sb))
            {
                // Transfers skip the Filter check. relatedActivityId is written only when the
                // runtime operation stack has a non-null top.
                WriteHeader(writer, source, TraceEventType.Transfer, id, eventCache, relatedActivityId);
                this.WriteData(writer, eventCache, source, TraceEventType.Transfer, id, message, out traceRecord, null);
                WriteFooter(writer, eventCache);
            }
            Write(sb.ToString(), traceRecord);
        }

        /// <summary>
        /// Plain writes carry no TraceRecord, so they go to the file named after the listener, or
        /// Log.svclog when Name is empty.
        /// </summary>
        public override void Write(string message) => this.Write(message, null);

        public override void WriteLine(string message) => this.Write(message + Environment.NewLine);

        /// <summary>
        /// Declaring these names lets TraceListener accept them as configuration attributes; the
        /// properties above read them back through Attributes.
        /// </summary>
        protected override string[] GetSupportedAttributes() => new string[] { "traceDirectory", "maxFileSize", "useHostingIdentity" };

        private bool IsEnabled(TraceOptions options) => (base.TraceOutputOptions & options) != TraceOptions.None;

        /// <summary>
        /// Passes Guid.Empty so that no RelatedActivityID attribute is emitted.
        /// </summary>
        private void WriteHeader(XmlWriter writer, string source, TraceEventType eventType, int id, TraceEventCache eventCache)
        {
            WriteHeader(writer, source, eventType, id, eventCache, Guid.Empty);
        }

        /// <summary>
        /// Opens E2ETraceEvent, writes the complete System block, then opens ApplicationData and
        /// returns with both elements still open for WriteData and WriteFooter.
        /// </summary>
        private void WriteHeader(XmlWriter writer, string source, TraceEventType eventType, int id, TraceEventCache eventCache, Guid relatedActivityId)
        {
            writer.WriteStartElement("E2ETraceEvent", "http://schemas.microsoft.com/2004/06/E2ETraceEvent");
            writer.WriteStartElement("System", "http://schemas.microsoft.com/2004/06/windows/eventlog/system");
            // The uint cast keeps a negative id as its unsigned bit pattern, e.g. -1 becomes
            // 4294967295.
            writer.WriteElementString("EventID", ((uint)id).ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Type", "3");
            writer.WriteStartElement("SubType");
            writer.WriteAttributeString("Name", eventType.ToString());
            writer.WriteString("0");
            writer.WriteEndElement();
            // Level is the raw TraceEventType value clamped to 0..255: Error stays 2, while Start
            // (256) and Transfer (4096) both become 255.
            int level = (int)eventType;
            if (level > 0xff)
            {
                level = 0xff;
            }
            if (level < 0)
            {
                level = 0;
            }
            writer.WriteElementString("Level", level.ToString(CultureInfo.InvariantCulture));
            // Without an event cache the current local time is used; the "o" format writes the
            // round-trip ISO 8601 form.
            DateTime dt = (eventCache != null) ? eventCache.DateTime : DateTime.Now;
            writer.WriteStartElement("TimeCreated");
            writer.WriteAttributeString("SystemTime", dt.ToString("o", CultureInfo.InvariantCulture));
            writer.WriteEndElement();
            writer.WriteStartElement("Source");
            writer.WriteAttributeString("Name", source);
            writer.WriteEndElement();
            writer.WriteStartElement("Correlation");
            // ActivityID comes from the top of the runtime operation stack. A Guid or a
            // TraceRecord's ActivityId is written in braces form, and any other object via
            // ToString(). An empty stack writes Guid.Empty, while a null top writes no ActivityID
            // attribute at all.
            if (DiagnosticUtility.Runtime.OperationStack.Count > 0)
            {
                object operation = DiagnosticUtility.Runtime.OperationStack.Peek();
                if (operation != null)
                {
                    if (operation is Guid)
                    {
                        writer.WriteAttributeString("ActivityID", ((Guid)operation).ToString("B"));
                    }
                    else if (operation is TraceRecord)
                    {
                        writer.WriteAttributeString("ActivityID", ((TraceRecord)operation).ActivityId.ToString("B"));
                    }
                    else
                    {
                        writer.WriteAttributeString("ActivityID", operation.ToString());
                    }
                    if (relatedActivityId != Guid.Empty)
                    {
                        writer.WriteAttributeString("RelatedActivityID", relatedActivityId.ToString("B"));
                    }
                }
            }
            else
            {
                writer.WriteAttributeString("ActivityID", Guid.Empty.ToString("B"));
            }
            writer.WriteEndElement();
            writer.WriteStartElement("Execution");
            writer.WriteAttributeString("ProcessName", processName);
            writer.WriteAttributeString("ProcessID", ((uint)processId).ToString(CultureInfo.InvariantCulture));
            // Prefers the thread id captured in the event cache and falls back to the current
            // managed thread id.
            if (eventCache != null)
            {
                writer.WriteAttributeString("ThreadID", eventCache.ThreadId.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                writer.WriteAttributeString("ThreadID", Thread.CurrentThread.ManagedThreadId.ToString(CultureInfo.InvariantCulture));
            }
            writer.WriteEndElement();
            writer.WriteElementString("Computer", machineName);
            writer.WriteEndElement();
            writer.WriteStartElement("ApplicationData");
        }

        /// <summary>
        /// Opens TraceData, DataItem and TraceRecord and closes all three itself, so afterwards
        /// only ApplicationData and E2ETraceEvent remain open. traceRecord is assigned through
        /// WriteTraceRecord.
        /// </summary>
        private void WriteData(XmlWriter writer, TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message, out TraceRecord traceRecord, params object[] data)
        {
            traceRecord = null;
            writer.WriteStartElement("TraceData");
            writer.WriteStartElement("DataItem");
            writer.WriteStartElement("TraceRecord", "http://schemas.microsoft.com/2004/10/E2ETraceEvent/TraceRecord");
            writer.WriteAttributeString("Severity", TraceEventTypeToSeverity(eventType));
            writer.WriteElementString("TraceIdentifier", "Sequence.Runtime");
            if (message != null)
            {
                writer.WriteElementString("Description", message);
            }
            if (source != null)
            {
                writer.WriteElementString("Source", source);
            }
            Exception exception = null;
            writer.WriteStartElement("ExtendedData", "http://schemas.microsoft.com/2006/08/ServiceModel/DictionaryTraceRecord");
            // Sorts data into TraceRecords written here and the first Exception, which is written
            // later outside ExtendedData.
            this.WriteTraceRecord(writer, eventCache, data, out traceRecord, out exception);
            writer.WriteEndElement();
            writer.WriteElementString("AppDomain", appDomainFriendlyName);
            if (exception != null)
            {
                writer.WriteStartElement("Exception");
                this.WriteExceptionData(writer, exception);
                writer.WriteEndElement();
            }
            // A Description element is always emitted. Without a message it holds the exception's
            // message, or an empty string when there is no exception either; in this case it
            // follows AppDomain instead of preceding Source.
            if (message == null)
            {
                if ((message == null) && (exception != null))
                {
                    writer.WriteElementString("Description", exception.Message);
                }
                else
                {
                    writer.WriteElementString("Description", string.Empty);
                }
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Closes only ApplicationData and flushes; E2ETraceEvent is closed when the caller
        /// disposes the writer.
        /// </summary>
        private void WriteFooter(XmlWriter writer, TraceEventCache eventCache)
        {
            writer.WriteEndElement();
            writer.Flush();
        }

        /// <summary>
        /// Null entries are skipped. Every TraceRecord in data is written, and the last one becomes
        /// the record that names the file. Only the first Exception is kept; later exceptions, like
        /// all other objects, become Data elements holding ToString(). E.g. data {record, ex1, ex2,
        /// 5} writes the record, a Data for ex2 and a Data "5", and returns ex1.
        /// </summary>
        private void WriteTraceRecord(XmlWriter writer, TraceEventCache eventCache, object[] data, out TraceRecord traceRecord, out Exception exception)
        {
            traceRecord = null;
            exception = null;
            if (data != null)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    if (data[i] != null)
                    {
                        if (data[i] is TraceRecord)
                        {
                            traceRecord = (TraceRecord)data[i];
                            traceRecord.WriteTo(writer);
                        }
                        else if ((data[i] is Exception) && (exception == null))
                        {
                            exception = (Exception)data[i];
                        }
                        else
                        {
                            writer.WriteElementString("Data", data[i].ToString());
                        }
                    }
                }
            }
            // Without a record in data, the top of the event cache's logical operation stack is
            // used if it is a TraceRecord. This reads eventCache, so it needs a non-null cache
            // whenever data supplies no TraceRecord.
            if ((traceRecord == null) && (eventCache.LogicalOperationStack.Count > 0))
            {
                object tr = eventCache.LogicalOperationStack.Peek();
                if (tr is TraceRecord)
                {
                    traceRecord = (TraceRecord)tr;
                    traceRecord.WriteTo(writer);
                }
            }
        }

        /// <summary>
        /// Recurses down InnerException and nests each inner block inside an InnerException
        /// element, so a chain of three exceptions produces two nested levels.
        /// </summary>
        private void WriteExceptionData(XmlWriter writer, Exception ex)
        {
            writer.WriteElementString("ExceptionType", ex.GetType().AssemblyQualifiedName);
            writer.WriteElementString("Message", ex.Message);
            writer.WriteElementString("StackTrace", ex.StackTrace);
            writer.WriteElementString("ExceptionString", ex.ToString());
            Win32Exception exception = ex as Win32Exception;
            if (exception != null)
            {
                // The native code is written in hexadecimal, e.g. 5 as "5" and 1450 as "5AA".
                writer.WriteElementString("NativeErrorCode", exception.NativeErrorCode.ToString("X", CultureInfo.InvariantCulture));
            }
            // Entries with a null key are skipped; each value is written via ToString().
            if ((ex.Data != null) && (ex.Data.Count > 0))
            {
                writer.WriteStartElement("DataItems");
                foreach (object key in ex.Data.Keys)
                {
                    if (key != null)
                    {
                        writer.WriteStartElement("Data");
                        writer.WriteElementString("Key", key.ToString());
                        writer.WriteElementString("Value", ex.Data[key].ToString());
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }
            if (ex.InnerException != null)
            {
                writer.WriteStartElement("InnerException");
                this.WriteExceptionData(writer, ex.InnerException);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// UseHostingIdentity is read on every write, so a setter change applies from the next
        /// record on.
        /// </summary>
        private void Write(string message, TraceRecord traceRecord)
        {
            if (UseHostingIdentity)
            {
                WriteUsingHostingIdentity(message, traceRecord);
            } else {
                WriteMessage(message, traceRecord);
            }
        }

        private void WriteUsingHostingIdentity(string message, TraceRecord traceRecord)
        {
            // The append runs inside the scope returned by SecurityManager.RevertToSelf, which is
            // disposed as soon as WriteMessage returns or throws.
            using (SecurityManager.RevertToSelf())
            {
                WriteMessage(message, traceRecord);
            }
        }

        private void WriteMessage(string message, TraceRecord traceRecord)
        {
            // Each TraceRecord Id names its own file, so records with different Ids go to separate
            // logs. Without a record the listener Name is used, and an empty result falls back to
            // Log, giving Log.svclog.
            string fileNameWithoutExtension = traceRecord == null ? Name : traceRecord.Id;
            if (string.IsNullOrEmpty(fileNameWithoutExtension))
            {
                fileNameWithoutExtension = defaultFileName;
            }
            string extension = ".svclog";
            string fileName = fileNameWithoutExtension + extension;
            try
            {
                FileInfo traceFileInfo = new FileInfo(Path.Combine(TraceDirectory, fileName));
                // Rolling happens before the append when the existing file plus the UTF-8 size of
                // this message would exceed MaxFileSize KB. E.g. with the default limit, a
                // 4194000-byte file and a 400-byte message total 4194400 > 4194304, so the file is
                // archived and the message starts a new file.
                if (traceFileInfo.Exists && ((traceFileInfo.Length + encoding.GetByteCount(message)) > MaxFileSize * 1024))
                {
                    string archiveFileName = ComputeArchiveFileName(fileNameWithoutExtension, extension);
                    SafeMove(Path.Combine(TraceDirectory, fileName), Path.Combine(TraceDirectory, archiveFileName), traceFileInfo.CreationTime);
                }
                // Creates the file if it is missing and appends the message directly after the
                // previous record, with no separator.
                File.AppendAllText(Path.Combine(TraceDirectory, fileName), message, encoding);
            }
            catch (IOException)
            {
                // An IOException anywhere in the block above diverts this message to a file named
                // with a fresh Guid between the base name and .svclog. A second IOException is
                // only logged to the event log and the message is dropped; exceptions other than
                // IOException propagate to the caller.
                try
                {
                    File.AppendAllText(Path.Combine(TraceDirectory, fileNameWithoutExtension + Guid.NewGuid().ToString() + extension), message);
                }
                catch (IOException ioException)
                {
                    DiagnosticUtility.EventLog.LogError(ioException.Message, ioException);
                }
            }
        }

        /// <summary>
        /// Runs once from the static constructor; the Process object is disposed right after its id
        /// and name are copied.
        /// </summary>
        private static void Initialize()
        {
            using (Process currentProcess = Process.GetCurrentProcess())
            {
                processId = currentProcess.Id;
                processName = currentProcess.ProcessName;
            }
            appDomainFriendlyName = AppDomain.CurrentDomain.FriendlyName;
            machineName = Environment.MachineName;
            encoding = Encoding.UTF8;
        }

        /// <summary>
        /// Fragment conformance lets the writer emit a bare element with no XML declaration.
        /// CheckCharacters=false stops it from rejecting characters that are invalid in XML, so
        /// arbitrary message text does not make tracing throw.
        /// </summary>
        private static XmlWriter CreateWriter(out StringBuilder sb)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            settings.CheckCharacters = false;
            sb = new StringBuilder();
            return XmlWriter.Create(sb, settings);
        }

        /// <summary>
        /// Resume and any value outside the listed cases fall back to ToString(), e.g. Resume gives
        /// "Resume" and an undefined value 3 gives "3".
        /// </summary>
        private static string TraceEventTypeToSeverity(TraceEventType type)
        {
            switch (type)
            {
                case TraceEventType.Critical:
                    {
                        return "Critical";
                    }
                case TraceEventType.Error:
                    {
                        return "Error";
                    }
                case TraceEventType.Warning:
                    {
                        return "Warning";
                    }
                case TraceEventType.Information:
                    {
                        return "Information";
                    }
                case TraceEventType.Verbose:
                    {
                        return "Verbose";
                    }
                case TraceEventType.Suspend:
                    {
                        return "Suspend";
                    }
                case TraceEventType.Transfer:
                    {
                        return "Transfer";
                    }
                case TraceEventType.Start:
                    {
                        return "Start";
                    }
                case TraceEventType.Stop:
                    {
                        return "Stop";
                    }
            }
            return type.ToString();
        }

        private static string CreateSourceString(object source) => (source.GetType().ToString() + "/" + source.GetHashCode().ToString(CultureInfo.CurrentCulture));

        /// <summary>
        /// Returns one past the highest existing sequence number, e.g. with Log.1.svclog and
        /// Log.3.svclog present it returns Log.4.svclog, and with none it returns Log.1.svclog.
        /// </summary>
        private string ComputeArchiveFileName(string fileNameWithoutExtension, string extension)
        {
            // An unset directory means the current directory, matching how Path.Combine resolves
            // the live file.
            int maxSequenceNumber = FindMaxSequenceNumber(TraceDirectory.Length == 0 ? "." : TraceDirectory, fileNameWithoutExtension, extension);
            return (string.Concat(new object[] { fileNameWithoutExtension, ".", (maxSequenceNumber + 1).ToString(CultureInfo.InvariantCulture), extension }));
        }

        private static int FindMaxSequenceNumber(string directoryName, string fileName, string extension)
        {
            // Lists candidates with a wildcard pattern, then keeps only names where a digit run
            // sits between the base name and the extension. The regex is matched against the full
            // path; non-matching names are ignored, and the result is 0 when no archives exist.
            string[] fileNames = Directory.GetFiles(directoryName, string.Format("{0}*{1}", fileName, extension));
            int maxSequenceNumber = 0;
            Regex regex = new Regex(string.Format(@"{0}\.(?<sequence>\d+){1}", fileName, extension));
            for (int i = 0; i < fileNames.Length; i++)
            {
                Match match = regex.Match(fileNames[i]);
                if (match.Success)
                {
                    int sequenceNumber;
                    // int.TryParse rejects digit runs too large for int, so such files do not
                    // count toward the maximum.
                    if (int.TryParse(match.Groups["sequence"].Value, out sequenceNumber) && (sequenceNumber > maxSequenceNumber))
                    {
                        maxSequenceNumber = sequenceNumber;
                    }
                }
            }
            return maxSequenceNumber;
        }

        /// <summary>
        /// An existing file at the archive name is deleted first so the move cannot collide. The
        /// live file is restamped with the creation time read by WriteMessage and then moved. On an
        /// IOException the move is retried once, to the archive name with a Guid added before the
        /// extension. A second failure is only logged, and the live file stays in place for the
        /// append.
        /// </summary>
        private static void SafeMove(string actualFileName, string archiveFileName, DateTime currentDateTime)
        {
            try
            {
                if (File.Exists(archiveFileName))
                {
                    File.Delete(archiveFileName);
                }
                File.SetCreationTime(actualFileName, currentDateTime);
                File.Move(actualFileName, archiveFileName);
            }
            catch (IOException)
            {
                archiveFileName = Path.Combine(Path.GetDirectoryName(archiveFileName), Path.GetFileNameWithoutExtension(archiveFileName) + Guid.NewGuid().ToString() + Path.GetExtension(archiveFileName));
                try
                {
                    File.Move(actualFileName, archiveFileName);
                }
                catch (IOException ioException)
                {
                    DiagnosticUtility.EventLog.LogError(ioException.Message, ioException);
                }
            }
        }
    }
}
